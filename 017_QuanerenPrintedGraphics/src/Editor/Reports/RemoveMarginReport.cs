using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for removing a margin.
    /// </summary>
    public class RemoveMarginReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.RemoveMargin;

        /// <inheritdoc />
        public override string Description => Resources.MarginWasRemoved;

        /// <inheritdoc />
        public override string ImageName => "RemoveMargin";

        /// <inheritdoc />
        public override string Details => "";
    }
}
