/*
 * Gathers what a copy needs: the entities, a tool map, a reference layer, bounds and a delta; it
 * has no visual because it does not derive from VisualSource.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class CopyEntitiesSource
	{
		public CopyEntitiesSource(EntityCollection entities, ToolMap toolMap, Layer referenceLayer, RectangularBounds bounds, Point2d delta)
		{
			// Only entities, toolMap and referenceLayer are checked, and any of them being null
			// throws NullReferenceException; bounds and delta are stored unchecked.
			if (entities == null || toolMap == null || referenceLayer == null)
				throw new NullReferenceException("A required dependency was null.");

			Entities = entities;
			ToolMap = toolMap;
			ReferenceLayer = referenceLayer;
			Bounds = bounds;
			Delta = delta;
		}

		public EntityCollection Entities { get; private set; }
		public ToolMap ToolMap { get; private set; }
		public Layer ReferenceLayer { get; private set; }
		public RectangularBounds Bounds { get; private set; }
		public Point2d Delta { get; private set; }
	}
}
