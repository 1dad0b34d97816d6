/*
 * Nudges the selection left by one Displacement step when the Left arrow key fires, using the
 * shared MoveElementIncrement logic.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Imaging.Actions
{
    public sealed class MoveElementLeft : MoveElementIncrement
    {
        public MoveElementLeft(IEditor editor) : base(editor, CardinalDirection.Left){}

        public override string Id => "MoveElementLeft";

        public override IEnumerable<Profile> GetProfiles()
        {
            // No modifier keys are listed here, unlike in the Far variant.
            yield return new KeyProfile(Id, Key.Left, KeyState.Down, false);
        }
    }
}
