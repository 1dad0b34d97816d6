/*
 * Binds Space with a left or right Ctrl key to the canvas's ZoomAll. It does nothing while the
 * editor is busy or when there is no canvas.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ZoomAll : Action
    {
        public ZoomAll(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(ZoomAll);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Fires when Space goes down while a Ctrl key is held as the modifier.
                yield return new ModifierKeyProfile(Id,
                                                    Key.Space,
                                                    KeyState.Down,
                                                    false,
                                                    new[]
                                                    {
                                                        Key.LeftCtrl, Key.RightCtrl
                                                    },
                                                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Unlike ZoomIn and ZoomOut, no state can override the busy check here.
            if (IsBusy)
            {
                return;
            }

            // The null-conditional call makes the shortcut do nothing without a canvas; ZoomIn and
            // ZoomOut call Canvas directly.
            Canvas?.ZoomAll();
        }
    }
}
