using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for removing markers.
    /// </summary>
    public class RemoveMarkersReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="RemoveMarkersReport"/> object.
        /// </summary>
        /// <param name="markers">The removed markers.</param>
        public RemoveMarkersReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items decide between the singular and plural removal titles through
            // GetTitle. Pass exactly the markers that were removed, so the undo history describes
            // the edit.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.RemoveMarker, Resources.RemoveMarkers);

        /// <inheritdoc />
        public override string Description => Resources.MarkersWereRemoved;

        /// <inheritdoc />
        public override string ImageName => "RemoveMarkers";

        /// <inheritdoc />
        public override string Details => "";
    }
}
