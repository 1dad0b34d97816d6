/*
 * Snap mode over a given set of interactive points that hides the points outside the show
 * distance, plus an UpdateInteractivePoints flag that defaults to true and is only stored here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Snapping
{
    public class InteractivePointMode : SnapControllerMode
    {
        public InteractivePointMode(IEnumerable<IInteractivePoint> interactivePoints, bool updateInteractivePoints = true, ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
            : base(SnapControllerFlags.HideInteractivePointsOutsideShowDistance, allowedModifierKeys)
        {
            // Null is rejected explicitly, but an empty set is accepted, unlike
            // CustomInteractivePointsMode; the copy detaches the list from the caller's sequence.
            InteractivePoints = interactivePoints?.ToList().AsReadOnly() ?? throw new ArgumentNullException(nameof(interactivePoints));
            UpdateInteractivePoints = updateInteractivePoints;
        }

        public ReadOnlyCollection<IInteractivePoint> InteractivePoints { get; }

        public bool UpdateInteractivePoints { get; }
    }
}
