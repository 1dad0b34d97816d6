/*
 * Flips the entities vertically when V goes down with the modifier state Two over the Alt and Ctrl
 * keys, by handing the work to the FlipVertical feature only when the editor is not busy and the
 * feature says it can run.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the flip entity vertical command.
    /// </summary>
    public sealed class FlipEntitiesVertical : Action {

        #region Constructors

        public FlipEntitiesVertical(IEditor editor) : base(editor, registerLoaded: false) {

        }
        #endregion


        #region Properties
        public override string Id => nameof(FlipEntitiesVertical);

        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id,
                                                      Key.V,
                                                      KeyState.Down,
                                                      false,
                                                      new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl },
                                                      ModifierKeyState.Two);
            }
        }
        #endregion


        #region Methods

        public override void Execute(ProfileData data) {
            // While IsBusy is set the command does nothing, so a flip cannot overlap another
            // operation.
            if (IsBusy) return;

            var feature = this.GetFeature<FlipVertical>();
            // CanExecute acts as a guard; when it returns false the press is dropped without
            // feedback.
            if (!feature.CanExecute()) return;

            feature.Execute();
        }
        #endregion
    }
}
