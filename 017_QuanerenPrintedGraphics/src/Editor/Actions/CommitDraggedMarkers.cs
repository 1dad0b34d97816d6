using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using Quaneren.PrintedGraphics.Editor.States;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors.Actions;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
    /// <summary>
    /// An <see cref="ElementsAction"/> which commits the dragged markers.
    /// </summary>
    public sealed class CommitDraggedMarkers : CommitDraggedElements
    {
        /// <summary>
        /// Instantiates a new <see cref="CommitDraggedMarkers"/> object.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public CommitDraggedMarkers(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc />
        public override string Id => nameof(CommitDraggedMarkers);

        /// <inheritdoc />
        public override IEnumerable<Profile> GetProfiles()
        {
            // This reuses the input bindings of the general commit-drag action under this action's
            // id, so it responds to the same gesture.
            return StandardActionInputs.GetProfilesWithNewId("CommitDragged", Id);
        }

        /// <inheritdoc />
        protected override Quaneren.Presentation.Imaging.States.Drag GetState()
        {
            // This returns null when the editor is not dragging markers, so the base class sees no
            // drag to commit.
            return Editor.CurrentState as States.DragMarkers;
        }

        /// <inheritdoc />
        protected override object GetChanges()
        {
            // The change tag marks the commit as a marker move, so dependent work such as
            // regenerating entities knows what changed.
            return PrintShotChanges.MoveMarkers;
        }
    }
}
