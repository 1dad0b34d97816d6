/*
 * Inverts the entity selection when A goes down with the modifier state Two over the Ctrl and
 * Shift keys, unless the editor is busy.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;


namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the invert entity selection command.
    /// </summary>
    public sealed class InvertEntitySelection : Action {

        #region Constructors

        public InvertEntitySelection(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(InvertEntitySelection);

        public override IEnumerable<Profile> Profiles {
            get {
                // The key is A with two modifiers from the Ctrl and Shift keys.
                yield return new ModifierKeyProfile(Id,
                                                    Key.A,
                                                    KeyState.Down,
                                                    false,
                                                    new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift },
                                                    ModifierKeyState.Two);
            }
        }
        #endregion


        #region Methods

        public override void Execute(ProfileData data) {
            // Presses that arrive while IsBusy is set are dropped rather than queued.
            if (IsBusy) return;

            this.InvertEntitySelection();
        }
        #endregion
    }
}
