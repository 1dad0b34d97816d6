/*
 * Clears the Shift modifier flag when either Shift key is released, whether alone or with one Alt
 * key held. It then asks the selection assistant to detect again, unless a creation tool is in the
 * middle of creating or the free-hand notch tool is active.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.Tools.Creating;

using static Quaneren.Presentation.Core.Editors.ModifierFlags;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class DisableModifierFlagShift : Action
    {
        public DisableModifierFlagShift(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(DisableModifierFlagShift);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
                yield return new ModifierKeyProfile(Id, Key.LeftShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.RightShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Without the flag there is nothing to clear, and returning here also skips the
            // detection.
            if (!CurrentModifierFlags.HasFlag(Shift))
                return;

            // XOR clears the bit only because the guard above proved it was set. Without that
            // guard, the same line would turn Shift on.
            CurrentModifierFlags ^= Shift;

            if (EditingSource.EditingTool is CreationTool { IsCreating: true } || EditingSource.EditingTool is FreeHandNotchCreationTool)
                return;

            SelectionAssistant.Detect();
        }
    }
}
