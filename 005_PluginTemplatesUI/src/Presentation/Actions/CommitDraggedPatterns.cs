/*
 * Finishes a pattern drag on mouse release. It turns the pointer's displacement into a canvas
 * offset, replaces every selected pattern with a copy moved by that offset, then ends the drag
 * session. It acts only in the DragPatterns state, where the bitmap preview has moved on screen
 * while the patterns kept their locations.
 */
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Plugin.Templates.UI.Extensions;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class CommitDraggedPatterns : Action
    {
        public CommitDraggedPatterns(IEditor editor) : base(editor)
        {
        }

        public override string Id => "CommitDragged";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.DragPatterns state) || Canvas == null)
            {
                return;
            }

            // The displacement is measured at the release point and converted through the viewer,
            // so the offset is in canvas units whatever the zoom.
            var displacement = Canvas.Viewer.GetCanvasVector(state.GetDisplacement(InputEventManager.ReleasePoint)).ToPoint2d();
            var selected = Patterns.Selected.ToReadOnlyCollection();
            // A pattern at (100, 50) with an offset of (5, -3) is replaced by one at (105, 47).
            var resulting = Patterns.Selected.Select(p => p.With(null, p.Location + displacement, false, false)).ToReadOnlyCollection();
            var report = new CommitDraggedPatternsReport(selected, displacement);
            ReplacePatterns(selected, resulting, report, GeometryResourceGeneration.New);

            // The bitmap preview ends only after the moved patterns are in place.
            Canvas.EndBitmapRendering();
            View.ReleaseMouseCapture();
            View.Cursor = null;
            CurrentState = new None();
        }
    }
}
