/*
 * Pairs the old and new copy collections of a replacement with the OperationReport describing it.
 * These three are fixed at construction, while OldNest and NewNest stay null until a caller
 * assigns them.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class ReplaceCopiesData
    {
        public ReplaceCopiesData(ReadOnlyCollection<Copy> oldCopies, ReadOnlyCollection<Copy> newCopies, OperationReport report)
        {
            OldCopies = oldCopies;
            NewCopies = newCopies;
            Report = report;
        }

        public Nest OldNest { get; set; }
        public Nest NewNest { get; set; }

        public ReadOnlyCollection<Copy> OldCopies { get; }
        public ReadOnlyCollection<Copy> NewCopies { get; }

        public OperationReport Report { get; }
    }
}
