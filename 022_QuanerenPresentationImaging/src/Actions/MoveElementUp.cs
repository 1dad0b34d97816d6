/*
 * Nudges the selection up by one Displacement step when the Up arrow key fires, using the shared
 * MoveElementIncrement logic.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Imaging.Actions
{
    public sealed class MoveElementUp : MoveElementIncrement
    {
        public MoveElementUp(IEditor editor) : base(editor, CardinalDirection.Up){}

        public override string Id => "MoveElementUp";

        public override IEnumerable<Profile> GetProfiles()
        {
            // No modifier keys are listed here, unlike in the Far variant.
            yield return new KeyProfile(Id, Key.Up, KeyState.Down, false);
        }
    }
}
