/*
 * Runs the editing source's entity optimization when the O key goes down, unless the editor is
 * busy.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the optimize entities action.
    /// </summary>
    public sealed class OptimizeEntities : Action {

        #region Constructors

        public OptimizeEntities(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(OptimizeEntities);

        public override IEnumerable<Profile> Profiles {
            get {
                // O is registered with a plain KeyProfile, with no modifier list.
                yield return new KeyProfile(Id, Key.O, KeyState.Down, false);
            }
        }
        #endregion


        #region Methods

        public override void Execute(ProfileData data) {
            // A busy editor drops the press, so optimization cannot start during another
            // operation.
            if (IsBusy) return;

            // main optimization command
            EditingSource.OptimizeEntities();
        }
        #endregion
    }
}
