using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for selecting separators.
    /// </summary>
    public class SelectSeparatorsReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="SelectSeparatorsReport"/> object.
        /// </summary>
        /// <param name="separators">The selected separators.</param>
        public SelectSeparatorsReport(IReadOnlyCollection<Separator> separators)
        {
            // The stored items choose between the single and plural separator-selection titles.
            // Pass the separators actually selected by this operation, so the undo history matches
            // what the user did.
            SetItems(separators);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.SelectSeparator, Resources.SelectSeparators);

        /// <inheritdoc />
        public override string Description => Resources.SeparatorsWereSelected;

        /// <inheritdoc />
        public override string ImageName => "Selector";

        /// <inheritdoc />
        public override string Details => "";
    }
}
