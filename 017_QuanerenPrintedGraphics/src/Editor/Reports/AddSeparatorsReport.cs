using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for adding separators.
    /// </summary>
    public class AddSeparatorsReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="AddSeparatorsReport"/> object.
        /// </summary>
        /// <param name="separator">The added separator.</param>
        public AddSeparatorsReport(Separator separator)
        {
            // The icon follows the separator's own orientation, so a vertical separator shows the
            // vertical icon. Nothing here checks for null, so passing a null separator throws a
            // NullReferenceException.
            ImageName = separator.IsVertical ? "VerticalSeparator" : "HorizontalSeparator";
        }

        /// <inheritdoc />
        public override string Title => Resources.AddSeparator;

        /// <inheritdoc />
        public override string Description => Resources.SeparatorWasAdded;

        /// <inheritdoc />
        public override string ImageName { get; }

        /// <inheritdoc />
        public override string Details => "";
    }
}
