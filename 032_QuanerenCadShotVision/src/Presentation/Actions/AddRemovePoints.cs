/*
 * Binds the A key, on key-down, to entering the point add/remove tool. Execute does nothing unless
 * the editor is in perimeter confirmation mode, so the key has no effect elsewhere.
 */
using Quaneren.CadShotVision.Tools.Points;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.CadShotVision.Presentation.Actions
{
    public sealed class AddRemovePoints : Action
    {
        public AddRemovePoints( ICadShotEditor editor ) : base( editor )
        {
        }

        /// <summary>
        /// nameof gives "AddRemovePoints", and that same string also keys the profile built below.
        /// </summary>
        public override string Id => nameof(AddRemovePoints);

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new KeyProfile( Id, Key.A, KeyState.Down );
        }

        public override void Execute( ProfileData data )
        {
            if ( CadShotEditor.Mode != CadShotEditorMode.PerimeterConfirmation )
                return;

            CadShotEditor.EnterTool( typeof( AddRemovePointsTool ) );
        }
    }
}
