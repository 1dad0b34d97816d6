/*
 * Builds the undo/redo report for a flip, taking its title, description, details and icon from the
 * axis. Axis.X gives horizontal wording and the FlipHorizontal image. Any other axis value gives
 * vertical wording and FlipVertical.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class FlipPatternsReport : OperationReport
    {
        public FlipPatternsReport(IReadOnlyCollection<Pattern> patterns, Axis axis)
        {
            SetItems(patterns);
            var direction = axis == Axis.X ? Core.Properties.Resources.Horizontal : Core.Properties.Resources.Vertical;
            Title = string.Format(GetTitle(Properties.Resources.FlipPatternTitle, Properties.Resources.FlipPatternsTitle), direction);
            // The same direction word fills both strings, but it is lower-cased for the
            // description, for example "Horizontal" in the title and "horizontal" in the sentence.
            Description = string.Format(Properties.Resources.PatternsWereFlippedAxis, direction.ToLower());
            // The details begin with an "Axis: X" or "Axis: Y" header, followed by the
            // identification list of the flipped patterns.
            Details = ReportHelpers.BuildPatternIdentificationList($"Axis: {axis}", patterns);
            ImageName = axis == Axis.X ? "FlipHorizontal" : "FlipVertical";
        }

        public override string Title { get; }
        public override string Description { get; }
        public override string ImageName { get; }
        public override string Details { get; }
    }
}
