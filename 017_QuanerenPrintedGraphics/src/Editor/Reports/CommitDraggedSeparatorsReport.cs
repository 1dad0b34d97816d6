using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for committing dragged separators.
    /// </summary>
    public class CommitDraggedSeparatorsReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="CommitDraggedSeparatorsReport"/> object.
        /// </summary>
        /// <param name="separator">The dragged separator.</param>
        public CommitDraggedSeparatorsReport(Separator separator)
        {
            // The icon is swapped on purpose: dragging a vertical separator moves it sideways, so
            // it takes the horizontal drag icon, and a horizontal one takes the vertical icon.
            ImageName = separator.IsVertical ? "HorizontalDrag" : "VerticalDrag";
        }

        /// <inheritdoc />
        public override string Title => Resources.MoveSeparator;

        /// <inheritdoc />
        public override string Description => Resources.SeparatorWasMoved;

        /// <inheritdoc />
        public override string ImageName { get; }

        /// <inheritdoc />
        public override string Details => "";
    }
}
