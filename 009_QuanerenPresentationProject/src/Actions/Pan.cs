/*
 * Pans the canvas on mouse moves once EnablePanning has set the States.Pan state. In any other
 * state it does nothing.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class Pan : Action
    {
        public Pan(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "Pan"; } }

        /// <summary>
        /// Profiles cover moves with no button pressed, which keeps panning going after a Space
        /// press, and moves with the listed button pressed, including MouseButton.Middle with one
        /// to three modifier keys.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Released);
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed,
                    MouseButton.Middle, 1,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed,
                    MouseButton.Middle, 1,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed,
                    MouseButton.Middle, 1,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Without a Pan state there is no origin to measure from, so the move is ignored.
            if (CurrentState is not States.Pan panState)
            {
                return;
            }

            // The vector is measured from the click point stored at the start, not from the
            // previous move, so it is the whole displacement since panning began. Example: click
            // point (200, 100) and tracked point (180, 130) give (-20, 30), and moving back to
            // (200, 100) gives (0, 0).
            Canvas.Pan((InputEventManager.TrackedPoint - panState.ClickPoint).ToVector2());
        }
    }
}
