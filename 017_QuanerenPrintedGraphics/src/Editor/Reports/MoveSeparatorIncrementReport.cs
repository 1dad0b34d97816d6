using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for incrementally moving separators.
    /// </summary>
    public class MoveSeparatorIncrementReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="MoveSeparatorIncrementReport"/> object.
        /// </summary>
        /// <param name="separators">The moved separators.</param>
        public MoveSeparatorIncrementReport(IReadOnlyCollection<Separator> separators)
        {
            // The items stored here feed GetTitle, which picks the singular or plural title. Keep
            // the collection the caller moved, not a filtered copy, or the chosen title can
            // disagree with the move.
            SetItems(separators);
        }

        /// <inheritdoc />
        public override string Title => GetTitle(Resources.IncrementSeparator, Resources.IncrementSeparators);

        /// <inheritdoc />
        public override string Description => Resources.IncrementSeparatorsDescription;

        /// <inheritdoc />
        public override string ImageName => "IncrementalMove";

        /// <inheritdoc />
        public override string Details => "";
    }
}
