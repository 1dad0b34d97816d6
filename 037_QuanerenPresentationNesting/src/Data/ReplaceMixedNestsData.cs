/*
 * Multi-nest form of a nest replacement. It holds a read-only dictionary mapping one Nest to
 * another, the changed copies across them and the selection action for new items, all stored as
 * given and read-only thereafter.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class ReplaceMixedNestsData
    {
        public ReplaceMixedNestsData(IReadOnlyDictionary<Nest, Nest> nests, IReadOnlyCollection<Copy> changedCopies, NewItemSelectionAction selectionAction)
        {
            Nests = nests;
            ChangedCopies = changedCopies;
            SelectionAction = selectionAction;
        }

        public IReadOnlyDictionary<Nest, Nest> Nests { get; }
        public IReadOnlyCollection<Copy> ChangedCopies { get; }
        public NewItemSelectionAction SelectionAction { get; }
    }
}
