/*
 * Holds the edited poly and the dragged vertex index for the handle delegates, which cast to this
 * type; a null entity throws at construction.
 */
using Quaneren.Core.Entities;
using System;

namespace Quaneren.Presentation.Pattern.Elements.Poly;

public class PolyGeometryPointMutationSource : GeometryPointMutationSource
{
    public PolyGeometryPointMutationSource(PolyEntity entity, int pointIndex)
    {
        Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        PointIndex = pointIndex;
    }

    public PolyEntity Entity { get; }
    public int PointIndex { get; }
}
