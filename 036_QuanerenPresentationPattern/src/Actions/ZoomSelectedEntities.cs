/*
 * F12 action that zooms the view to the selected entities through the editor's ZoomSelected. It is
 * ignored while the editor is busy. Unlike the background-photo zoom, no modifier key is involved.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ZoomSelectedEntities : Action
    {
        public ZoomSelectedEntities(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "ZoomSelectedEntities"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.F12, KeyState.Down, false);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            if (IsBusy)
                return;

            ZoomSelected();
        }
    }
}
