/*
 * Keyboard action that rotates patterns by -45 degrees about RotateAbout.Element, bound to Up. The
 * base RotatePatterns class performs the rotation from Degrees and RotateAbout.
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
    public sealed class RotatePatterns45CwAboutCentroid : RotatePatterns {
        public RotatePatterns45CwAboutCentroid(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns45CwAboutCentroid);
        public override IEnumerable<Profile> Profiles {
            get {
                // A single profile lists all four Alt and Shift keys under the two-key modifier
                // state, unlike the Ccw counterpart, which splits left and right into separate
                // profiles.
                yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new[] {
                    Key.LeftAlt, Key.RightAlt,
                    Key.LeftShift, Key.RightShift
                }, ModifierKeyState.Two);
            }
        }
        protected override double Degrees => -45;
        protected override RotateAbout RotateAbout => RotateAbout.Element;
    }
}
