using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for adding markers.
    /// </summary>
    public class AddMarkersReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="AddMarkersReport"/> object.
        /// </summary>
        /// <param name="markers">The added markers.</param>
        public AddMarkersReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items decide whether the single or plural add title is shown. Pass
            // exactly the markers added in this one operation, so the history entry agrees with
            // the edit.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.AddMarker, Resources.AddMarkers);

        /// <inheritdoc />
        public override string Description => Resources.MarkersWereAdded;

        /// <inheritdoc />
        public override string ImageName => "Fiducial";

        /// <inheritdoc />
        public override string Details => "";
    }
}
