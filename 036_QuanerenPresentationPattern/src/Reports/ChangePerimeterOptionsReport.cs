/*
 * Records an undo/redo entry for a change of perimeter options, with a caller-supplied title,
 * description and icon and a Details text that shows the old and new option sets.
 */
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Reports
{
    public class ChangePerimeterOptionsReport : OperationReport
    {
        public ChangePerimeterOptionsReport(string title, string description, string imageName, PerimeterOptions oldPerimeterOptions, PerimeterOptions newPerimeterOptions)
            : base(null, null)
        {
            Title = title;
            Description = description;
            ImageName = imageName;
            // Each option set goes in through its string form, and Trim drops outer whitespace, so
            // two null option sets give "Old Options\n\nNew Options".
            Details = $"Old Options\n{oldPerimeterOptions}\nNew Options\n{newPerimeterOptions}"
                .Trim();
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }
    }
}
