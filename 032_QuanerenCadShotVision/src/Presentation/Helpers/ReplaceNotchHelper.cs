/*
 * Immutable bundle of a pattern element, a continuous entity, a notch element and an
 * internal/external flag. All four are set once in the constructor and read back through
 * getter-only properties, so they travel together.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.Core.Entities;

namespace Quaneren.CadShotVision.Presentation.Helpers
{
    internal class ReplaceNotchHelper
    {
        public ReplaceNotchHelper( PatternElement pattern, ContinuousEntity entity, NotchElement element, bool isInternal )
        {
            Pattern    = pattern;
            Entity     = entity;
            Element    = element;
            IsInternal = isInternal;
        }

        public PatternElement       Pattern    { get; }
        public ContinuousEntity     Entity     { get; }
        public NotchElement         Element    { get; }
        public bool                 IsInternal { get; }
    }
}
