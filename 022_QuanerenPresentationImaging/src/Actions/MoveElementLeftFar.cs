/*
 * Nudges the selection left by ten Displacement steps through MoveElementIncrementFar, bound to
 * the Left arrow key with Shift modifiers.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Imaging.Actions
{
    public sealed class MoveElementLeftFar : MoveElementIncrementFar
    {
        public MoveElementLeftFar(IEditor editor) : base(editor, CardinalDirection.Left){}

        public override string Id => "MoveElementLeftFar";

        public override IEnumerable<Profile> GetProfiles()
        {
            // The left and right Shift keys are given as the modifier set, under
            // ModifierKeyState.One.
            yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[]{Key.RightShift, Key.LeftShift}, ModifierKeyState.One);
        }
    }
}
