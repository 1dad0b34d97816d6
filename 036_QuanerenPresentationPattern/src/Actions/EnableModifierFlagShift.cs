/*
 * Sets the Shift modifier flag when either Shift key goes down. It mirrors
 * DisableModifierFlagShift but triggers no selection detection.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

using static Quaneren.Presentation.Core.Editors.ModifierFlags;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class EnableModifierFlagShift : Action
    {
        public EnableModifierFlagShift(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(EnableModifierFlagShift);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Down, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // A repeated Down event finds the flag already set and returns early. OR-ing it in
            // again would change nothing.
            if (CurrentModifierFlags.HasFlag(Shift))
                return;

            CurrentModifierFlags |= Shift;
        }
    }
}
