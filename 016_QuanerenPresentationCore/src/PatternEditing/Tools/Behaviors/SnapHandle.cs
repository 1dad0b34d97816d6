/*
 * Drives a Ctrl-drag of the current geometry handle through the snapping manager, sending the
 * tracked point and its drag delta on each mouse move. Moves with no handle, no selection or a
 * near-zero delta are ignored. The first real move marks the behavior as mutating.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SnapHandle : CommitableHandleDisplacement
    {
        public SnapHandle(IToolHost host, SnappingManager manager, HandleInstance handleInstance)
            : base(host,  null, manager, handleInstance)
        {
        }

        public override void Mutate(ProfileData data)
        {
            if (HandleInstance.Handle == null)
                return;

            if (Host.Visuals.SelectedInteractable.Any() == false)
                return;

            var point = Host.TrackedPosition;
            // LastPoint is updated before the delta check, so a move of less than 0.0001 still
            // records the latest position without snapping.
            SnappingManager.LastPoint = point;

            var delta = Host.GetDragDelta(point);
            // For example, a delta of (0.00005, 0.00005) has a length of about 0.00007 and is
            // skipped.
            if (delta.Length < 0.0001)
                return;

            if (IsMutating == false)
                IsMutating = true;

            SnappingManager.Snap(point, delta);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == MutateId)
                yield return new ModifierMouseProfile(MutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }
}
