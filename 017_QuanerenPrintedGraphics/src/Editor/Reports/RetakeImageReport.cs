using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for retaking an image.
    /// </summary>
    internal sealed class RetakeImageReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.RetakeImage;

        /// <inheritdoc />
        public override string Description => Resources.RetakeImageDescription;

        /// <inheritdoc />
        public override string ImageName => "Refresh";

        /// <inheritdoc />
        public override string Details => "";

        /// <inheritdoc />
        public override bool IsLocked => true;
    }
}
