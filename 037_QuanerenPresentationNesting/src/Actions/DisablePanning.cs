/*
 * Ends middle-button panning when the middle button is released, returning the editor to the idle
 * state. If the editor is not panning, the release is ignored.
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
    public class DisablePanning : Action
    {
        public DisablePanning(IEditor editor)
            : base(editor)
        {
        }

        public override string Id
        {
            get { return "DisablePanning"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle);
                // These three profiles match the release with one, two or three modifiers held
                // from the full modifier set, so holding keys cannot leave panning stuck on.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
                yield break;
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is Pan))
                return;

            // Panning is switched off on the canvas before the state changes, so the canvas and
            // the editor state agree once Execute returns.
            Canvas.Pan(false);
            CurrentState = new None();
        }
    }
}
