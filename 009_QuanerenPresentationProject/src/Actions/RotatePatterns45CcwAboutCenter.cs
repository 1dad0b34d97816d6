/*
 * Keyboard action that rotates patterns by +45 degrees about RotateAbout.Bounds, bound to Down
 * pressed with one Alt key. The RotatePatterns base class does the rotation using the Degrees and
 * RotateAbout values supplied here.
 */
extern alias PresentationPattern;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Editors;
using RotateAbout = PresentationPattern::Quaneren.Presentation.Pattern.Tools.Actions.RotateAbout;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Project.Actions {
    public sealed class RotatePatterns45CcwAboutCenter : RotatePatterns {
        public RotatePatterns45CcwAboutCenter(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns45CcwAboutCenter);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[]{
                    Key.LeftAlt, Key.RightAlt
                }, ModifierKeyState.One);
            }
        }
        /// <summary>
        /// Positive angle; the matching Cw class supplies -45 with the same pivot.
        /// </summary>
        protected override double Degrees => 45;
        protected override RotateAbout RotateAbout => RotateAbout.Bounds;
    }
}
