using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;
using Action = Quaneren.Presentation.Imaging.Actions.Action;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that is capable of committing the dragging operation of items
    /// in state <see cref="States.Drag"/> and translating items in the <see cref="IEditor.Elements"/> collection to a new position.
    /// </summary>
    public class CommitDraggedElements : Action
    {
        /// <summary>
        /// Constructs a new <see cref="CommitDraggedElements"/>.
        /// </summary>
        /// <param name="editor">The editor that this action will affect.</param>
        public CommitDraggedElements(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc/>
        public override string Id => "CommitDragged";

        /// <summary>
        /// Executes this action.
        /// </summary>
        [UsedImplicitly]
        public override void Execute(ProfileData data)
        {
            // Subclasses can override GetState to commit other Drag states.
            var state = GetState();
            if (state == null || Editor.Canvas == null)
            {
                return;
            }

            // The release displacement is in view space and is converted to a canvas vector. For
            // example, a 20-pixel move at scale 2 becomes 10 canvas units if the viewer divides by
            // its scale.
            var displacement = Editor.Canvas.Viewer.GetCanvasVector(state.GetDisplacement(Editor.InputEventManager.ReleasePoint)).ToPoint2d();

            // Every selected element moves by the same displacement; each old element maps to its
            // moved copy.
            var newElements = Editor.Elements.Selected.ToDictionary(e => e, e => e.With(e.Location + displacement));
                
            var changes = GetChanges();
            Editor.ReplaceElements(newElements, changes, Editor.GetOperationReport(Quaneren.Presentation.Imaging.Actions.Reports.OperationReportType.CommitDraggedElements, changes, newElements.Values));
            
            // Cleanup runs after the replace so the final positions are committed before rendering
            // and capture end.
            Editor.Canvas.EndBitmapRendering();
            Editor.View.ReleaseMouseCapture();
            Editor.View.Cursor = null;
            // Hover is recalculated at the new positions so the cursor state matches what now lies
            // under the pointer.
            new HoverOnVisual(Editor).HitTestElements();
        }

        /// <summary>
        /// Gets an identifier that indicates why the transform happened.
        /// </summary>
        protected virtual object GetChanges() => ElementChanges.Drag;

        /// <summary>
        /// Gets the current state.
        /// </summary>
        protected virtual States.Drag GetState() => Editor.CurrentState as States.Drag;
    }
}
