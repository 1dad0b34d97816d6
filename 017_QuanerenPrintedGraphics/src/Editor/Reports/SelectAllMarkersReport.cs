using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for selecting all the markers.
    /// </summary>
    public class SelectAllMarkersReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.SelectAllMarkers;

        /// <inheritdoc />
        public override string Description => Resources.AllMarkersWereSelected;

        /// <inheritdoc />
        public override string ImageName => "SelectAll";

        /// <inheritdoc />
        public override string Details => "";
    }
}
