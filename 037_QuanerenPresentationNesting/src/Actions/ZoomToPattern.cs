/*
 * Shift+F12, with either Shift key, zooms to the pattern through the ZoomToPattern extension.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ZoomToPattern : Action
    {
        public ZoomToPattern(IEditor editor) : base(editor) { }

        public override string Id => "ZoomToPattern";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.F12, KeyState.Down, false, new []{ Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Unlike the other idle-only actions, it also runs in SelectingMultipleCopies, the
            // state a Shift marquee leaves behind, so it works while a Shift selection continues.
            if(!(CurrentState is None) && !(CurrentState is SelectingMultipleCopies))
                return;

            this.ZoomToPattern();
        }
    }
}
