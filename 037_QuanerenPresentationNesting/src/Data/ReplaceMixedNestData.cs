/*
 * Captures one nest replacement: the nest before and after, the copies that changed between them,
 * and the NewItemSelectionAction chosen for the new items. All four values are set in the
 * constructor and are read-only afterwards.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class ReplaceMixedNestData
    {
        public ReplaceMixedNestData(Nest oldNest, Nest newNest, ReadOnlyCollection<Copy> changedCopies, NewItemSelectionAction selectionAction)
        {
            OldNest = oldNest;
            NewNest = newNest;
            ChangedCopies = changedCopies;
            SelectionAction = selectionAction;
        }

        public Nest OldNest { get; }
        public Nest NewNest { get; }
        public ReadOnlyCollection<Copy> ChangedCopies { get; }
        public NewItemSelectionAction SelectionAction { get; }
    }
}
