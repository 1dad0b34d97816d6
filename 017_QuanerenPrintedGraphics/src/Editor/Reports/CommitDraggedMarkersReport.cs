using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for committing dragged markers.
    /// </summary>
    public class CommitDraggedMarkersReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="CommitDraggedMarkersReport"/> object.
        /// </summary>
        /// <param name="markers">The dragged markers.</param>
        public CommitDraggedMarkersReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items choose the singular or plural move title through GetTitle. Pass the
            // markers as committed from the drag state, since this report describes that one
            // undoable commit.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.MoveMarker, Resources.MoveMarkers);

        /// <inheritdoc />
        public override string Description => Resources.MarkersWereMoved;

        /// <inheritdoc />
        public override string ImageName => "MoveFreely";

        /// <inheritdoc />
        public override string Details => "";
    }
}
