/*
 * Opens the search panel content, keyed on F with Ctrl and on A with Ctrl and Alt from either side
 * of the keyboard. It does nothing while the editor is busy.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ShowSearchPanel : Action
    {
        public ShowSearchPanel(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "ShowSearchPanel"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.F, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);

                // The A profile asks for two modifier kinds drawn from both Ctrl and both Alt
                // keys, so Ctrl with A alone does not match it.
                yield return new ModifierKeyProfile(Id, Key.A, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.RightAlt, Key.LeftAlt },
                    ModifierKeyState.Two);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            // While another operation is running, the current panel content stays as it is.
            if (IsBusy)
                return;

            ActivatePanelContent(PanelContentType.Search);
        }
    }
}
