using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for selecting the markers given.
    /// </summary>
    public class SelectMarkersReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="SelectMarkersReport"/> object.
        /// </summary>
        /// <param name="markers">The markers to be selected.</param>
        public SelectMarkersReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items choose between the single-marker and multi-marker selection titles.
            // Pass the markers this operation selects, since the undo history shows that count.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.SelectMarker, Resources.SelectMarkers);

        /// <inheritdoc />
        public override string Description => Resources.MarkersWereSelected;

        /// <inheritdoc />
        public override string ImageName => "Selector";

        /// <inheritdoc />
        public override string Details => "";
    }
}
