using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for a transformed pattern into nest
    /// </summary>
    public class NestTransformedPatternReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.NestTransformedPatternReportTitle;
        /// <inheritdoc />
        public override string Description => Resources.NestTransformedPatternReportDescription;
        /// <inheritdoc />
        public override string ImageName => "Copy";
        /// <inheritdoc />
        public override string Details => "";
    }
}
