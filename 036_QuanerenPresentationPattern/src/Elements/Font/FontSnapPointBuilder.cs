/*
 * Supplies the snap points of a font element; Build yields none, so callers always get an empty
 * sequence.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    public static class FontSnapPointBuilder
    {
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            yield break;
        }
    }
}
