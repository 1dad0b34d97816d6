/*
 * Decides whether a modifier-key profile may run by comparing its listed keys with the live
 * keyboard state. CanExecuteModifierProfile is the entry point. An empty list always passes. If no
 * modifier is held at all, the check fails. Otherwise the requested ModifierKeyState picks the
 * check: One, Two and Three need both the number of held modifier kinds and the number of listed
 * keys held down to equal that count, while All only needs every listed key down.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using InputKeyboard = System.Windows.Input.Keyboard;

namespace Quaneren.Presentation.Core.Inputs.Profiles
{
    internal static class ModifierProfileUtilities
    {
        /// <summary>
        /// Counts held modifier kinds from the Alt, Control, Shift and Windows flags, so the result
        /// runs 0 to 4. Left and right keys of one kind count once: holding Ctrl and Shift gives 2.
        /// </summary>
        private static int GetModifierCount()
        {
            int result = 0;
            if (InputKeyboard.Modifiers == ModifierKeys.None)
            {
                return 0;
            }

            if (InputKeyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                result++;
            }
            if (InputKeyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                result++;
            }
            if (InputKeyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                result++;
            }
            if (InputKeyboard.Modifiers.HasFlag(ModifierKeys.Windows))
            {
                result++;
            }

            return result;
        }

        /// <summary>
        /// Counts the listed keys that are physically down. With the list LeftCtrl and RightCtrl
        /// and both held, this gives 2 while GetModifierCount gives 1, so Has2Modifiers fails.
        /// </summary>
        private static int GetLocalModifierCount(ReadOnlyCollection<Key> modifiers)
        {
            int result = 0;
            foreach (var m in modifiers)
            {
                if (InputKeyboard.IsKeyDown(m))
                {
                    result++;
                }
            }

            return result;
        }

        private static bool Has1Modifier(ReadOnlyCollection<Key> modifiers)
        {
            if (GetModifierCount() != 1)
            {
                return false;
            }

            return GetLocalModifierCount(modifiers) == 1;
        }

        private static bool Has2Modifiers(ReadOnlyCollection<Key> modifiers)
        {
            if (GetModifierCount() != 2)
            {
                return false;
            }

            return GetLocalModifierCount(modifiers) == 2;
        }

        private static bool Has3Modifiers(ReadOnlyCollection<Key> modifiers)
        {
            if (GetModifierCount() != 3)
            {
                return false;
            }

            return GetLocalModifierCount(modifiers) == 3;
        }

        /// <summary>
        /// Other held modifiers that are not in the list do not block this check, unlike the
        /// counted checks.
        /// </summary>
        private static bool HasModifiers(ReadOnlyCollection<Key> modifiers)
        {
            return modifiers.All(InputKeyboard.IsKeyDown);
        }

        public static bool CanExecuteModifierProfile(ReadOnlyCollection<Key> modifiers, ModifierKeyState modifierState)
        {
            if (modifiers.Count == 0)
            {
                return true;
            }

            if (InputKeyboard.Modifiers == ModifierKeys.None)
            {
                return false;
            }

            switch (modifierState)
            {
                case ModifierKeyState.One:
                    return Has1Modifier(modifiers);
                case ModifierKeyState.Two:
                    return Has2Modifiers(modifiers);
                case ModifierKeyState.Three:
                    return Has3Modifiers(modifiers);
                case ModifierKeyState.All:
                    return HasModifiers(modifiers);
                // Any other ModifierKeyState value never runs the profile.
                default:
                    return false;
            }
        }
    }
}
