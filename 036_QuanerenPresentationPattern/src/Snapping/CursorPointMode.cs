/*
 * Snap mode that hides interactive points outside the show distance and carries a list of
 * interactive points to exclude; both constructors leave ExcludedInteractivePoints non-null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Snapping
{
    public class CursorPointMode : SnapControllerMode
    {
        /// <summary>
        /// Starts with an empty exclusion list and lets the caller choose the modifier keys, which
        /// default to Ctrl.
        /// </summary>
        public CursorPointMode(ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
            : base(SnapControllerFlags.HideInteractivePointsOutsideShowDistance, allowedModifierKeys)
        {
            ExcludedInteractivePoints = new ReadOnlyCollection<IInteractivePoint>(new List<IInteractivePoint>());
        }

        /// <summary>
        /// Takes a copy of the exclusions, so later changes to the source sequence don't show
        /// through; null becomes an empty list, and the modifier keys are fixed to Ctrl.
        /// </summary>
        public CursorPointMode(IEnumerable<IInteractivePoint> excludedInteractivePoints)
            : base(SnapControllerFlags.HideInteractivePointsOutsideShowDistance, ModifierFlags.Ctrl)
        {
            ExcludedInteractivePoints = excludedInteractivePoints?.ToList().AsReadOnly() ??
                                        new ReadOnlyCollection<IInteractivePoint>(new List<IInteractivePoint>());
        }

        public ReadOnlyCollection<IInteractivePoint> ExcludedInteractivePoints { get; }
    }
}
