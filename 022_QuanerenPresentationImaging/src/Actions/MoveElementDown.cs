/*
 * Nudges the selection down by one Displacement step when the Down arrow key fires, using the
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
    public sealed class MoveElementDown : MoveElementIncrement
    {
        public MoveElementDown(IEditor editor) : base(editor, CardinalDirection.Down){}

        public override string Id => "MoveElementDown";

        public override IEnumerable<Profile> GetProfiles()
        {
            // No modifier keys are listed here, unlike in the Far variant.
            yield return new KeyProfile(Id, Key.Down, KeyState.Down, false);
        }
    }
}
