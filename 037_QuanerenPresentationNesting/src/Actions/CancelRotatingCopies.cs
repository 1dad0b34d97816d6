/*
 * Cancels a copy rotation in progress. Two modifier-mouse profiles bound to the right button
 * trigger it, one listing the Alt keys and one listing Alt and Shift keys with a different
 * ModifierKeyState. Execute acts only in either rotate-copies state, then clears the border
 * graphic, stops bitmap rendering and moves the editor to OperationCanceled.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CancelRotatingCopies : Action
    {
        public CancelRotatingCopies(IEditor editor) : base(editor)
        {
        }

        public override string Id
        {
            get { return "CancelRotatingCopies"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    MouseButton.Right,
                    1,
                    new List<Key> {Key.LeftAlt, Key.RightAlt},
                    ModifierKeyState.One);

                // This profile adds the Shift keys to the key list and uses ModifierKeyState.Two,
                // so it matches a different modifier combination than the first.
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    MouseButton.Right,
                    1,
                    new List<Key> { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Rotation can run about the center or about the centroid, and both are cancelled
            // alike; any other state makes the call a no-op.
            if (!(CurrentState is RotateCopiesAboutCenter || CurrentState is RotateCopiesAboutCentroid))
                return;

            NestedBorderGraphic?.Reset();
            Canvas.EndBitmapRendering();
            CurrentState = new OperationCanceled();
        }
    }
}
