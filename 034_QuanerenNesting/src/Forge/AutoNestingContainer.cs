/*
 * Bundles an order, a presentation project, the nests that apply and a copy count into one object
 * whose values are fixed by the constructor.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Nesting.Forge
{
    internal class AutoNestingContainer
    {
        public AutoNestingContainer(CNS.Order order, PresentationProject project, IReadOnlyList<Nest> applicableNests, int copiesToNest)
        {
            Order = order;
            Project = project;
            ApplicableNests = applicableNests;
            // No range check is made, so a zero or negative copy count is stored as given.
            CopiesToNest = copiesToNest;
        }

        public PresentationProject Project { get; }
        public CNS.Order Order { get; }
        public IReadOnlyList<Nest> ApplicableNests { get; }
        public int CopiesToNest { get; }
    }
}
