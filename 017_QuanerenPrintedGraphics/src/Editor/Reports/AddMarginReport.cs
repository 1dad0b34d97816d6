using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{

    /// <summary>
    /// An <see cref="OperationReport"/> for adding a margin.
    /// </summary>
    public class AddMarginReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.AddMargin;

        /// <inheritdoc />
        public override string Description => Resources.MarginWasAdded;

        /// <inheritdoc />
        public override string ImageName => "AddMargin";

        /// <inheritdoc />
        public override string Details => "";
    }
}
