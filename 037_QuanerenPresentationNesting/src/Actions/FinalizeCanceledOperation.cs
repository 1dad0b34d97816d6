/*
 * Clears the OperationCanceled state on the next left-button release or release of any Alt, Shift
 * or Ctrl key. The editor then returns to the idle state and tracked input points are reset. Other
 * actions bound to these same releases check for their own states, so while OperationCanceled
 * holds, the release that ends a canceled gesture triggers nothing else.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class FinalizeCanceledOperation : Action
    {
        public FinalizeCanceledOperation(IEditor editor)
          : base(editor)
        {
        }

        public override string Id
        {
            get { return "FinalizeCanceledOperation"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
                yield break;
            }
        }

        public override void Execute(ProfileData data)
        {
            // Outside a canceled operation these common releases must do nothing here, since other
            // actions share them.
            if (!(CurrentState is OperationCanceled))
                return;

            CurrentState = new None();
            // Resetting to the tracked points discards positions gathered during the canceled
            // gesture, so the next operation starts from fresh input.
            InputEventManager.ResetPointsToTracked();
        }
    }
}
