/*
 * Ends canvas panning when Space or the middle mouse button is released, with or without up to
 * three modifiers held. The action only works in the Pan state and returns the editor to idle once
 * neither panning input is still held.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Windows.Input;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Pattern.States;

    public sealed class DisablePanning : Action
    {
        public DisablePanning(IEditor editor) : base(editor) { }

        public override string Id => nameof(DisablePanning);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.Space, KeyState.Up, false);
                // Repeating the AllModifiers profile at One, Two and Three lets the release match
                // while any number of modifiers up to three is down.
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.Space, KeyState.Up, false, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.Space, KeyState.Up, false, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.Space, KeyState.Up, false, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
                yield return new MouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Middle);
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Middle, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            var currentState = this.CurrentState;
            // Panning continues while the other input still holds it. For example, if the middle
            // button is released while Space is still down, the state stays Pan until Space also
            // goes up.
            if (!(currentState is Pan) || Keyboard.IsKeyDown(Key.Space) || Mouse.MiddleButton == MouseButtonState.Pressed)
                return;

            // Canvas panning is switched off before the state returns to idle.
            Canvas.Pan(false);
            this.Idle();
        }
    }
}
