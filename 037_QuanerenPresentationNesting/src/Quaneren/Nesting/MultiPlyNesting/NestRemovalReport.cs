/*
 * Undo/redo report that lists the nests being removed. Details starts with a heading line and then
 * has one line per nest with its persistent id and name.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.Generic;
using System.Text;

namespace Quaneren.Nesting.MultiPlyNesting
{
    public class NestRemovalReport : OperationReport
    {
        public NestRemovalReport(IEnumerable<Nest> nests) : base(null, null)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Removing nests:"); 
            foreach (var nest in nests)
            {
                // The text keeps the trailing newline from the last AppendLine; an empty sequence
                // leaves only the heading line.
                stringBuilder.AppendLine($"{nest.PersistentId}: {nest.Name}");           
            }
            Details = stringBuilder.ToString();
        }

        public override string Title => "Remove Nests";

        public override string Description => "Remove nests from the editor for forge multi-ply.";

        public override string ImageName => "Nests";

        public override string Details { get; }
    }
}
