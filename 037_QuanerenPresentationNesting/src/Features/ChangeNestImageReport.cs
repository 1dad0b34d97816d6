using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    /// <summary>
    /// History entry for adding or replacing a hide nest's image; details give the nest's name.
    /// </summary>
    public class ChangeNestImageReport : OperationReport
    {
        public ChangeNestImageReport(Nest nest)
        {
            Details = nest.Name;
        }

        public override string Title => Resources.ChangeNestImage;
        public override string Description => Resources.NestImageChanged;
        public override string ImageName => "Nests";
        public override string Details { get; }
    }
}
