/*
 * Keyboard action that rotates patterns by +45 degrees about RotateAbout.Element, bound to Down
 * with Alt and Shift held. The base RotatePatterns class does the work from Degrees and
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
    public sealed class RotatePatterns45CcwAboutCentroid : RotatePatterns {
        public RotatePatterns45CcwAboutCentroid(IEditor editor) : base(editor) { }
        public override string Id => nameof(RotatePatterns45CcwAboutCentroid);
        public override IEnumerable<Profile> Profiles {
            get {
                // The two profiles pair the Alt and Shift keys from the same side: left with left,
                // right with right.
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[] {
                    Key.LeftAlt, Key.LeftShift
                }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[] {
                    Key.RightAlt, Key.RightShift
                }, ModifierKeyState.Two);
            }
        }
        protected override double Degrees => 45;
        /// <summary>
        /// Element is the pivot here, while the AboutCenter variant with the same key uses Bounds.
        /// </summary>
        protected override RotateAbout RotateAbout => RotateAbout.Element;
    }
}
