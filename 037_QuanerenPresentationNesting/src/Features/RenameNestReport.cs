/*
 * Report entry for a nest rename. Its details are built once from the two nest names, for example
 * "Sheet 1 -> Sheet 2"; title and description come from resources, and the icon name is "Label".
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class RenameNestReport : OperationReport
    {
        public RenameNestReport(Nest oldNest, Nest newNest)
        {
            Details = oldNest.Name + " -> " + newNest.Name;
        }

        public override string Title { get { return Resources.RenameNest; } }
        public override string Description { get { return Resources.NestRenamed; } }
        public override string ImageName { get { return "Label"; } }
        public override string Details { get; }
    }
}
