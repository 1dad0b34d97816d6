using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for marking a marker as master.
    /// </summary>
    public sealed class MarkAsMasterReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.AddMasterMarker;

        /// <inheritdoc />
        public override string Description => Resources.MasterMarkerWasAdded;

        /// <inheritdoc />
        public override string ImageName => "FiducialMaster";

        /// <inheritdoc />
        public override string Details => "";
    }
}
