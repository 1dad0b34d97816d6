/*
 * F12 zooms to the selected copies through ZoomSelected, but only while the editor is idle.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ZoomSelectedCopies : Action
    {
        public ZoomSelectedCopies(IEditor editor) : base(editor) { }

        public override string Id => "ZoomSelectedCopies";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.F12, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any non-None state blocks it, including SelectingMultipleCopies, which ZoomToPattern
            // does allow.
            if(!(CurrentState is None))
                return;

            ZoomSelected();
        }
    }
}
