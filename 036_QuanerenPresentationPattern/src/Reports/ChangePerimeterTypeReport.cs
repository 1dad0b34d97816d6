/*
 * Records an undo/redo entry for switching the perimeter type: Title and Description are fixed
 * strings from the presentation core resources, while Details and the icon depend on the type
 * passed in.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Reports
{
    public class ChangePerimeterTypeReport : OperationReport
    {
        public ChangePerimeterTypeReport(PerimeterType perimeterType)
            : base(null, null)
        {
            // Details is just the enum name, for example "PerimeterType: Box"; Box then maps to
            // the icon "PerimeterBox" and Derived to "PerimeterElements".
            Details = $"PerimeterType: {perimeterType}";

            // Only Box and Derived have icons; any new perimeter type throws here until it is
            // given one.
            switch (perimeterType)
            {
                case PerimeterType.Box:
                    ImageName = "PerimeterBox";
                    break;

                case PerimeterType.Derived:
                    ImageName = "PerimeterElements";
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(perimeterType), perimeterType, null);
            }
        }

        public override string Title => Resources.ChangePerimeterTypeUndoTitle;

        public override string Description => Resources.ChangePerimeterTypeUndoDescription;

        public override string ImageName { get; }

        public override string Details { get; }
    }
}
