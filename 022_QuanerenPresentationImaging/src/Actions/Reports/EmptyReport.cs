/*
 * An operation report whose title, description, image name and details are all empty strings,
 * built with null for both base arguments.
 */
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Imaging.Actions.Reports
{
    public sealed class EmptyReport : OperationReport
    {
        public override string Title => "";
        public override string Description => "";
        public override string ImageName => "";
        public override string Details => "";

        public EmptyReport() : base(null, null) { }
    }
}
