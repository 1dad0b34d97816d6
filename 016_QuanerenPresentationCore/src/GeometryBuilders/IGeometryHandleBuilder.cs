/*
 * Internal contract that yields a sequence of GeometryHandle objects from the visual model.
 */
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.GeometryBuilders
{
    interface IGeometryHandleBuilder
    {
        IEnumerable<GeometryHandle> Make();
    }
}
