using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for incrementally moving markers.
    /// </summary>
    public class MoveMarkersIncrementReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="MoveMarkersIncrementReport"/> object.
        /// </summary>
        /// <param name="markers">The moved markers.</param>
        public MoveMarkersIncrementReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items let GetTitle choose between the single-marker and multi-marker
            // increment titles. Pass exactly the markers that were moved, so the undo entry
            // describes the real move.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.IncrementMarker, Resources.IncrementMarkers);

        /// <inheritdoc />
        public override string Description => Resources.IncrementMarkersDescription;

        /// <inheritdoc />
        public override string ImageName => "IncrementalMove";

        /// <inheritdoc />
        public override string Details => "";
    }
}
