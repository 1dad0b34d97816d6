/*
 * Carries the data for committing a scale on a continuous entity: a geometry handle, a second
 * visual named MutatationVisual and a displacement.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class CommitScaleSource : VisualSource
	{
		public CommitScaleSource(EntityVisual visual, GeometryHandle handle, EntityVisual mutatationVisual, Point2d displacement)
			: base(visual)
		{
			// Rejects visuals whose entity is not a ContinuousEntity so the cast in Entity does
			// not fail; a null visual throws NullReferenceException here.
			if (!(visual.Entity is ContinuousEntity))
				throw new InvalidOperationException("Using this data source requires a visual with a continuous entity.");

			Handle = handle;
			MutatationVisual = mutatationVisual;
			Displacement = displacement;
		}

		public GeometryHandle Handle { get; private set; }
		public EntityVisual MutatationVisual { get; private set; }
		public Point2d Displacement { get; private set; }
		public ContinuousEntity Entity => (ContinuousEntity)Visual.Entity;
	}
}
