/*
 * Applies the pan offset on each mouse move while a Pan state created by EnablePanning is current.
 * Moves with no button pressed are matched too, so a pan started with Space follows the cursor
 * without a button held. The vector passed is the total displacement since the click, not the step
 * since the last move. For example, a click at (100,50) and a cursor at (130,40) gives (30,-10).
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
    public sealed class Pan : Action
    {
        public Pan(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(Pan);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Released);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // These broad move profiles fire on every mouse move, so outside a pan they must do
            // nothing.
            if (CurrentState is not States.Pan pan)
                return;

            Canvas.Pan((InputEventManager.TrackedPoint - pan.ClickPoint).ToVector2());
        }
    }
}
