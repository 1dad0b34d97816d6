/*
 * Generic form that carries a SpatialGrid<T>. The constructor rejects null, while the
 * parameterless constructor leaves SpatialGrid null.
 */
using System;

namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class BuildSpatialGridVisualParameter<T>
	{
		public BuildSpatialGridVisualParameter() { }

		public BuildSpatialGridVisualParameter(SpatialGrid<T> spatialGrid)
		{
			SpatialGrid = spatialGrid ?? throw new ArgumentNullException(nameof(spatialGrid));
		}

		public SpatialGrid<T> SpatialGrid { get; }
	}
}
