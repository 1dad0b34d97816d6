using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for deselecting all elements.
    /// </summary>
    public class DeselectAllReport : OperationReport
    {
        /// <inheritdoc />
        public override string Title => Resources.DeselectAll;

        /// <inheritdoc />
        public override string Description => Resources.DeselectAllDescription;

        /// <inheritdoc />
        public override string ImageName => "DeselectAll";

        /// <inheritdoc />
        public override string Details => "";
    }
}
