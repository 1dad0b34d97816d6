/*
 * Ctrl+Space, with either Ctrl key, fits the whole view through the ZoomAll extension while the
 * editor is idle.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ZoomAll : Action
    {
        public ZoomAll(IEditor editor) : base(editor) { }

        public override string Id => "ZoomAll";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Space, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any state other than None blocks it; Space without modifiers is the key bound in
            // ToggleNestle.
            if(!(CurrentState is None))
                return;

            this.ZoomAll();
        }
    }
}
