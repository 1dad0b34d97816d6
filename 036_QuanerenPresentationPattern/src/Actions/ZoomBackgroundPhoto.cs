/*
 * Runs the background photo editor's zoom command with no parameter when F12 is pressed with
 * Shift. It does nothing while the editor is busy.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ZoomBackgroundPhoto : Action
    {
        public ZoomBackgroundPhoto(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "ZoomBackgroundPhoto"; }
        }

        public override System.Collections.Generic.IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                // F12 without a modifier belongs to ZoomSelectedEntities. This profile needs one
                // Shift key from either side.
                yield return new ModifierKeyProfile(Id, Key.F12, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            if (IsBusy)
                return;

            BackgroundPhotoEditor.ZoomCommand.Execute(null);
        }
    }
}
