/*
 * Immutable bundle of a perimeter point element, its pattern element and a list of continuous
 * entities, so the three can be passed as one object. The list is stored as given, not copied.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.Core.Entities;
using System.Collections.Generic;

namespace Quaneren.CadShotVision.Presentation.Helpers
{
    internal class ReplaceCornerHelper
    {
        public ReplaceCornerHelper( PerimeterPointElement element, PatternElement pattern, IReadOnlyList<ContinuousEntity> entities )
        {
            Element  = element;
            Pattern  = pattern;
            Entities = entities;
        }

        public PerimeterPointElement Element { get; }
        public PatternElement        Pattern { get; }

        public IReadOnlyList<ContinuousEntity> Entities { get; }
    }
}
