/*
 * Pairs an old and a new pattern element and entity with a notch and its internal flag. Reverse
 * swaps each old/new pair in place, so the same object can describe the change in either
 * direction.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.Core.Entities;

namespace Quaneren.CadShotVision.Presentation.Helpers
{
    internal class ToggleNotchHelper
    {
        public ToggleNotchHelper( PatternElement oldPattern, PatternElement newPattern, ContinuousEntity oldEntity, ContinuousEntity newEntity, NotchElement notch, bool isInternal )
        {
            OldPattern = oldPattern;
            NewPattern = newPattern;
            OldEntity  = oldEntity;
            NewEntity  = newEntity;
            Notch      = notch;
            IsInternal = isInternal;
        }

        public PatternElement OldPattern { get; private set; }

        public PatternElement NewPattern { get; private set; }

        public ContinuousEntity OldEntity { get; private set; }

        public ContinuousEntity NewEntity { get; private set; }

        public NotchElement Notch { get; }
        public bool IsInternal { get; }

        /// <summary>
        /// Both pairs swap together, so a second call restores the original order. Notch and
        /// IsInternal are never changed.
        /// </summary>
        public void Reverse()
        {
            var oldPattern = OldPattern;
            OldPattern = NewPattern;
            NewPattern = oldPattern;

            var oldEntity = OldEntity;
            OldEntity = NewEntity;
            NewEntity = oldEntity;
        }
    }
}
