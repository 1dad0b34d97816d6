/*
 * Lowers the grid density by one step on Alt with either the main-row minus key or the numeric
 * keypad minus key, ignoring the input while the editor is busy.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{

    public sealed class DecreaseGridDensity : Action
    {
        public DecreaseGridDensity(IEditor editor) : base(editor) { }

        public override string Id => nameof(DecreaseGridDensity);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // ModifierKeyState.One means that a single Alt key, either the left or the right
                // one, completes the shortcut.
                yield return new ModifierKeyProfile(Id, Key.OemMinus, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.Subtract, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) return;

            // Any lower limit on the density lies with the GridDensity setter, since this line
            // only decrements the value.
            EditingSource.GridDensity--;
        }
    }
}
