/*
 * Starts panning on the Space key or on a middle-button press, with no modifier or with one, two
 * or three modifier keys held. Unless the editor is busy, it switches the canvas into panning and
 * stores the click point in a new Pan state. The Pan action reads that state on every mouse move
 * to compute the offset.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class EnablePanning : Action
    {
        public EnablePanning(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(EnablePanning);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Space, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // While busy the trigger is ignored, so neither the canvas nor the current state
            // changes.
            if (IsBusy)
                return;

            // Only the Space path resets the input points to the tracked position. As a result,
            // the ClickPoint read below is the cursor position at the key press rather than an
            // earlier mouse click.
            if (data.Profile is KeyProfile keyProfile && keyProfile.Key == Key.Space)
                InputEventManager.ResetPointsToTracked();

            Canvas.Pan(true);

            // The stored click point is the fixed origin that every later pan offset is measured
            // from.
            CurrentState = new States.Pan(InputEventManager.ClickPoint);
        }
    }
}
