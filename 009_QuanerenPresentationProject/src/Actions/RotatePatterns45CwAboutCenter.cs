/*
 * Keyboard action that rotates patterns by -45 degrees about RotateAbout.Bounds, bound to Up
 * pressed with one Alt key. The base RotatePatterns class performs the rotation from the Degrees
 * and RotateAbout values given here.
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
    public sealed class RotatePatterns45CwAboutCenter : RotatePatterns {
        public RotatePatterns45CwAboutCenter(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns45CwAboutCenter);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new[] {
                    Key.LeftAlt, Key.RightAlt
                }, ModifierKeyState.One);
            }
        }
        /// <summary>
        /// Negative angle; the Ccw counterpart on the Down key uses +45 about the same pivot.
        /// </summary>
        protected override double Degrees => -45;
        protected override RotateAbout RotateAbout => RotateAbout.Bounds;
    }
}
