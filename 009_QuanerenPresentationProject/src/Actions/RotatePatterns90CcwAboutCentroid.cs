/*
 * Keyboard action that rotates patterns by +90 degrees about RotateAbout.Element, bound to Left
 * with Alt and Shift held. The base RotatePatterns class performs the rotation from Degrees and
 * RotateAbout.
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
    public sealed class RotatePatterns90CcwAboutCentroid : RotatePatterns {
        public RotatePatterns90CcwAboutCentroid(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns90CcwAboutCentroid);
        public override IEnumerable<Profile> Profiles {
            get {
                // The two profiles pair the Alt and Shift keys from the same side of the keyboard:
                // left with left, right with right.
                yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[] {
                    Key.LeftAlt, Key.LeftShift
                }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[] {
                    Key.RightAlt, Key.RightShift
                }, ModifierKeyState.Two);
            }
        }
        protected override double Degrees => 90;
        /// <summary>
        /// Element is the pivot here, while the AboutCenter variant on the same key uses Bounds.
        /// </summary>
        protected override RotateAbout RotateAbout => RotateAbout.Element;
    }
}
