/*
 * Binds the N key, on key-down, to entering the notch-adding tool. It only does so while the
 * editor is in perimeter confirmation mode, and in any other mode the key press is ignored.
 */
using Quaneren.CadShotVision.Tools.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Imaging.Actions;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.CadShotVision.Presentation.Actions
{
    public sealed class AddNotches : Action
    {
        public AddNotches( ICadShotEditor editor ) : base( editor )
        {
        }

        public override string Id => nameof( AddNotches );

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new KeyProfile( Id, Key.N, KeyState.Down );
        }

        public override void Execute( ProfileData data )
        {
            // The profile data is never read, so the mode check alone decides whether the tool
            // starts.
            if ( CadShotEditor.Mode != CadShotEditorMode.PerimeterConfirmation )
                return;

            CadShotEditor.EnterTool( typeof( AddNotchesTool ) );
        }
    }
}
