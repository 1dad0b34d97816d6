using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for selecting markers with the marquee action.
    /// </summary>
    public class SelectMarkersByMarqueeReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="SelectMarkersByMarqueeReport"/> object.
        /// </summary>
        /// <param name="markers">The selected markers.</param>
        public SelectMarkersByMarqueeReport(IReadOnlyCollection<MarkerElement> markers)
        {
            // The stored items choose between the single and plural marquee titles. Pass the
            // markers the marquee captured, since the undo history shows that count and a drift
            // would mislabel the entry.
            SetItems(markers);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.SelectMarkerMarquee, Resources.SelectMarkersMarquee);

        /// <inheritdoc />
        public override string Description => Resources.MarkersWereSelectedMarquee;

        /// <inheritdoc />
        public override string ImageName => "MarqueeSelect";

        /// <inheritdoc />
        public override string Details => "";
    }
}
