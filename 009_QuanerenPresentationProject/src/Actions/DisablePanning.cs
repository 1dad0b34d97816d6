/*
 * Ends canvas panning when Space or the middle mouse button is released. Profiles register each
 * release with no modifiers and with one, two or three modifiers from the full modifier set. This
 * lets the release match while other keys are held. Execute acts only in the Pan state and only
 * when neither Space nor the middle button is still down. It then stops panning on the canvas and
 * returns the editor to None.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class DisablePanning : Action
    {
        public DisablePanning(IEditor editor)
            : base(editor)
        { }

        public override string Id => "DisablePanning";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Space, KeyState.Up, false);
                // Separate profiles per modifier count let a Space release match while one, two or
                // three modifiers are held.
                yield return new ModifierKeyProfile(Id, Key.Space, KeyState.Up, false,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.Space, KeyState.Up, false,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Space, KeyState.Up, false,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);

                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle);
                // The middle-button release gets the same three modifier counts as the Space
                // release above.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Releasing one of the two inputs while the other is still down leaves panning on; it
            // ends only once both are up.
            if (!(CurrentState is States.Pan) ||
                Keyboard.IsKeyDown(Key.Space) ||
                Mouse.MiddleButton == MouseButtonState.Pressed)
            {
                return;
            }

            // Panning on the canvas is switched off before the state returns to None.
            Canvas.Pan(false);

            CurrentState = new None();
        }
    }
}
