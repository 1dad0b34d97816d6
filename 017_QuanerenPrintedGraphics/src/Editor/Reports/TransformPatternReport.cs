using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PrintedGraphics.Properties;
using System.Collections.Generic;

namespace Quaneren.PrintedGraphics.Editor.Reports
{
    /// <summary>
    /// An <see cref="OperationReport"/> for transforming a pattern into another pattern.
    /// </summary>
    public class TransformPatternReport : OperationReport
    {
        /// <summary>
        /// Instantiates a new <see cref="TransformPatternReport"/> object.
        /// </summary>
        /// <param name="oldPattern">The old pattern.</param>
        /// <param name="newPatterns">The new patterns.</param>
        public TransformPatternReport(Pattern oldPattern, ICollection<Pattern> newPatterns)
        {
            // The details record only the persistent id of the old pattern and a count of the new
            // ones, for example "Old: 7, New: 3 patterns". Both arguments are dereferenced here,
            // so neither may be null.
            Details = $"Old: {oldPattern.PersistentId}, New: {newPatterns.Count} patterns";
        }

        /// <inheritdoc />
        public override string Title => Resources.TransformPatternReportTitle;

        /// <inheritdoc />
        public override string Description => Resources.TransformPatternReportDescription;

        /// <inheritdoc />
        public override string ImageName => "PrintShot";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
