/*
 * Keyboard action that rotates patterns by -90 degrees about RotateAbout.Bounds, bound to Right
 * pressed with one Alt key. The base RotatePatterns class performs the rotation using the Degrees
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
    public sealed class RotatePatterns90CwAboutCenter : RotatePatterns {
        public RotatePatterns90CwAboutCenter(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns90CwAboutCenter);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new[]{
                    Key.LeftAlt, Key.RightAlt
                }, ModifierKeyState.One);
            }
        }
        /// <summary>
        /// Negative angle; the Ccw counterpart on the Left key uses +90 about the same pivot.
        /// </summary>
        protected override double Degrees => -90;
        protected override RotateAbout RotateAbout => RotateAbout.Bounds;
    }
}
