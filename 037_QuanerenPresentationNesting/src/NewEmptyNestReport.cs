/*
 * Undo/redo report for creating an empty nest. It has fixed title, description and image values.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting
{
    public class NewEmptyNestReport : OperationReport
    {
        public NewEmptyNestReport()
          : base(null, null)
        {
        }

        public override string Title => Resources.NewEmptyNest;

        public override string Description => Resources.EmptyNestCreated;

        public override string ImageName => "Nests";

        /// <summary>
        /// No details are reported, so this returns an empty string.
        /// </summary>
        public override string Details => "";
    }
}
