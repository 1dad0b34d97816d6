/*
 * Calls ZoomAll on the canvas when one exists, in any editor state; with no canvas it does
 * nothing.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class ZoomAll : Action
    {
        public ZoomAll(IEditor editor) : base(editor){}

        public override string Id => "ZoomAll";

        public override void Execute(ProfileData data)
        {
            Editor.Canvas?.ZoomAll();
        }
    }
}
