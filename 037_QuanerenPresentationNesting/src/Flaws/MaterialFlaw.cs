/*
 * Abstract view-model base that keeps the core flaw it was built from and can build a core flaw
 * from its current values.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Nesting.Flaws
{
    public abstract class MaterialFlaw : ObservableObject
    {
        public abstract Flaw MakeFlaw();

        protected MaterialFlaw(Flaw flaw)
        {
            Source = flaw;
        }

        public Flaw Source { get; }
    }
}
