using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for auto marker generation.
    /// </summary>
    public class AddApproximateMarkersReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.AddApproximateMarkers;

        /// <inheritdoc />
        public override string Description => Resources.ApproximateMarkersWereAdded;

        /// <inheritdoc />
        public override string ImageName => "AddMissingMarkers";

        /// <inheritdoc />
        public override string Details => "";
    }
}
