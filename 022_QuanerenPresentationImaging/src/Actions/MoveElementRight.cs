/*
 * Nudges the selection right by one Displacement step when the Right arrow key fires, using the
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
    public sealed class MoveElementRight : MoveElementIncrement
    {
        public MoveElementRight(IEditor editor) : base(editor, CardinalDirection.Right){}

        public override string Id => "MoveElementRight";

        public override IEnumerable<Profile> GetProfiles()
        {
            // No modifier keys are listed here, unlike in the Far variant.
            yield return new KeyProfile(Id, Key.Right, KeyState.Down, false);
        }
    }
}
