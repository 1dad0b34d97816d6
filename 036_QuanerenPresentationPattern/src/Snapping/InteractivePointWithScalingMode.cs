/*
 * Snap mode whose interactive points are the given geometry points, copied into a read-only list
 * typed as IInteractivePoint.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Snapping
{
    public class InteractivePointWithScalingMode : SnapControllerMode
    {
        public InteractivePointWithScalingMode(ReadOnlyCollection<GeometryPoint> geometryPoints, ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
            : base(SnapControllerFlags.HideInteractivePointsOutsideShowDistance, allowedModifierKeys)
        {
            // The cast is checked for each element while ToList runs, and a null collection throws
            // ArgumentNullException.
            InteractivePoints = geometryPoints.Cast<IInteractivePoint>().ToList().AsReadOnly();
        }

        public ReadOnlyCollection<IInteractivePoint> InteractivePoints { get; }
    }
}
