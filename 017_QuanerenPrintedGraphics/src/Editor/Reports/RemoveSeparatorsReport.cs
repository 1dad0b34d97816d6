using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for removing separators.
    /// </summary>
    public class RemoveSeparatorsReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="RemoveSeparatorsReport"/> object.
        /// </summary>
        /// <param name="separators">The removed separators.</param>
        public RemoveSeparatorsReport(IReadOnlyCollection<Separator> separators)
        {
            // The stored items decide between the singular and plural removal titles through
            // GetTitle. Pass exactly the separators taken off the canvas, so the undo history
            // matches the edit.
            SetItems(separators);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.RemoveSeparator, Resources.RemoveSeparators);

        /// <inheritdoc />
        public override string Description => Resources.SeparatorsWereRemoved;

        /// <inheritdoc />
        public override string ImageName => "Delete";

        /// <inheritdoc />
        public override string Details => "";
    }
}
