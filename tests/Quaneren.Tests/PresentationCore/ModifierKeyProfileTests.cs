/*
 * Checks equality and registration rules for ModifierKeyProfile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class ModifierKeyProfileTests
    {
        /// <summary>
        /// Builds a profile for Escape pressed down with any one of the given modifiers. The id and
        /// the modifier list vary between tests.
        /// </summary>
        private static ModifierKeyProfile ShiftEscape(string id, params Key[] modifiers) =>
            new ModifierKeyProfile(id, Key.Escape, KeyState.Down, false, modifiers, ModifierKeyState.One);

        [Fact]
        public void AProfileBuiltAgainIsFoundInASet()
        {
            var profiles = new HashSet<Profile> { ShiftEscape("Cancel", Key.LeftShift, Key.RightShift) };

            // The modifiers are listed in the opposite order, yet the profile is still found. This
            // means equality and hashing ignore the order of modifiers.
            Assert.Contains(ShiftEscape("Cancel", Key.RightShift, Key.LeftShift), profiles);
        }

        [Fact]
        public void ActionsSharingAGestureUnderTheirOwnIdsCanAllBeAdded()
        {
            // A selector tool installs several cancel actions on Shift+Escape into one manager.
            var manager = new ProfileManager();
            manager.AddProfile(ShiftEscape("CancelDraggingA", Key.LeftShift, Key.RightShift), d => { });
            manager.AddProfile(ShiftEscape("CancelDraggingB", Key.LeftShift, Key.RightShift), d => { });

            // Both profiles stay registered. Profiles with the same gesture but different ids are
            // not treated as duplicates.
            Assert.Equal(2, manager.Profiles.Count());
        }
    }
}
