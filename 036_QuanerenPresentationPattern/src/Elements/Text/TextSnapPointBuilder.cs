/*
 * Text has no snap points: Build yields an empty sequence for any visual builder.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    public static class TextSnapPointBuilder
    {
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            yield break;
        }
    }
}
