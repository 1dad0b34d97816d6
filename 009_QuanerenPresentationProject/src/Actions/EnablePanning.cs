/*
 * Starts canvas panning when Space is pressed or a mouse-down profile fires, including the
 * MouseButton.Middle variants with modifier keys. It puts the canvas into pan mode and stores the
 * pan origin in a States.Pan state, which the Pan action reads on every later mouse move.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class EnablePanning : Action
    {
        public EnablePanning(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "EnablePanning"; } }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Space, KeyState.Down, false);
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed,
                    MouseButton.Middle, 1,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed,
                    MouseButton.Middle, 1,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseDown,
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
            // Panning can only start from None or while several patterns are being selected. A
            // drag, an import or a pan already under way blocks it.
            if (CurrentState is not (None or SelectingMultiplePatterns))
            {
                return;
            }

            // A Space press has no click of its own, so the stored input points are reset to the
            // tracked pointer before ClickPoint is read as the origin. A mouse-down already
            // supplies a click point.
            if (data.Profile is KeyProfile { Key: Key.Space })
            {
                InputEventManager.ResetPointsToTracked();
            }

            Canvas.Pan(true);

            // Example: from ClickPoint (200, 100), a later move to (230, 90) makes Pan pass (30,
            // -10) to the canvas.
            CurrentState = new States.Pan(InputEventManager.ClickPoint);
        }
    }
}
