/*
 * Pairs a GeometryHandle with a visual whose entity must be a ContinuousEntity, and exposes that
 * entity through a casting property.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class ContinuousHandleSource : VisualSource
	{
		public ContinuousHandleSource(EntityVisual visual, GeometryHandle handle)
			: base(visual)
		{
			// The type check at construction is what lets Entity cast without an exception.
			if (!(visual.Entity is ContinuousEntity))
				throw new InvalidOperationException("EntityVisua.Entity must be a ContinuousEntity.");

			Handle = handle;
		}

		public GeometryHandle Handle { get; private set; }
		public ContinuousEntity Entity => (ContinuousEntity)Visual.Entity;
	}
}
