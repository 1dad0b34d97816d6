/*
 * Binds the K key, on key-down, to starting color picking on the editor. The action is guarded so
 * it only takes effect while the editor is in element selection mode.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.CadShotVision.Presentation.Actions
{
    public sealed class PickColor : Action
    {
        public PickColor( ICadShotEditor editor ) : base( editor )
        {
        }

        /// <summary>
        /// This is a literal rather than nameof, but it equals the class name, and the key profile
        /// reuses it.
        /// </summary>
        public override string Id => "PickColor";

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new Quaneren.Presentation.Core.Inputs.Profiles.Keyboard.KeyProfile( Id, Key.K, Quaneren.Presentation.Core.Inputs.Profiles.Keyboard.KeyState.Down );
        }

        public override void Execute( ProfileData data )
        {
            if ( CadShotEditor.Mode != CadShotEditorMode.ElementSelection )
                return;

            CadShotEditor.BeginColorPicking();
        }
    }
}
