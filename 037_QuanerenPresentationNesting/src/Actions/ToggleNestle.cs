/*
 * Flips the editor's nestle flag each time Space is pressed, with no state check, so it toggles in
 * any editor state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ToggleNestle : Action
    {
        public ToggleNestle(IEditor editor) : base(editor) { }

        public override string Id => "ToggleNestle";

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new KeyProfile(Id, Key.Space, KeyState.Down, false); }
        }

        public override void Execute(ProfileData data)
        {
            // A second press restores the previous value.
            IsNestle = !IsNestle;
        }
    }
}
