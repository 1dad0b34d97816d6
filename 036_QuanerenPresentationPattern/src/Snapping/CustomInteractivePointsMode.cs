/*
 * Snap mode over an explicit, non-empty set of interactive points; unlike the other modes, its
 * default flag skips the snapping distance tolerance check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Snapping
{
    public class CustomInteractivePointsMode : SnapControllerMode
    {
        public CustomInteractivePointsMode(IEnumerable<IInteractivePoint> interactivePoints, SnapControllerFlags flags = SnapControllerFlags.IgnoreSnappingDistanceToleranceCheck, ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
            : base(flags, allowedModifierKeys)
        {
            // The points are copied before the emptiness check, so a null sequence fails in ToList
            // with ArgumentNullException and an empty one fails with ArgumentException.
            InteractivePoints = interactivePoints.ToList().AsReadOnly();
            if (!InteractivePoints.Any())
            {
                throw new ArgumentException("Entering custom interactive point snapping mode but no interactive points were provided.");
            }
        }

        public ReadOnlyCollection<IInteractivePoint> InteractivePoints { get; }
    }
}
