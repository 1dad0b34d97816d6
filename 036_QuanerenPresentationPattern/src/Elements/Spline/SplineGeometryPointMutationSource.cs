/*
 * Carries the spline entity and control-point index that a geometry-point mutation refers to; a
 * null entity is rejected, while the index is stored unchecked.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    public class SplineGeometryPointMutationSource : GeometryPointMutationSource
    {
        public SplineGeometryPointMutationSource(SplineEntity entity, int pointIndex)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            PointIndex = pointIndex;
        }

        public SplineEntity Entity { get; }
        public int PointIndex { get; }
    }
}
