/*
 * Flips the entities horizontally when H goes down with the modifier state Two over the Alt and
 * Ctrl keys, by delegating to the FlipHorizontal feature only when the editor is not busy and the
 * feature reports that it can run.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the flip entity horizontal command.
    /// </summary>
    public sealed class FlipEntitiesHorizontal : Action {

        #region Constructors

        public FlipEntitiesHorizontal(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(FlipEntitiesHorizontal);

        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id,
                                                    Key.H,
                                                    KeyState.Down,
                                                    false,
                                                    new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl },
                                                    ModifierKeyState.Two);
            }
        }
        #endregion


        #region Methods

        public override void Execute(ProfileData data) {
            // While IsBusy is set the key press is dropped, so a flip cannot start in the middle
            // of another operation.
            if (IsBusy) return;

            var feature = this.GetFeature<FlipHorizontal>();
            // The feature decides whether a flip applies; when it does not, the press is ignored
            // without feedback.
            if (!feature.CanExecute()) return;

            feature.Execute();
        }
        #endregion
    }
}
