/*
 * Holds a read-only list of nests together with one separately passed current nest. Both are set
 * once in the constructor and cannot be changed afterwards.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class RemoveAllNestsData
    {
        public RemoveAllNestsData(ReadOnlyCollection<Nest> nests, Nest currentNest)
        {
            Nests = nests;
            CurrentNest = currentNest;
        }

        public ReadOnlyCollection<Nest> Nests { get; }
        public Nest CurrentNest { get; }
    }
}
