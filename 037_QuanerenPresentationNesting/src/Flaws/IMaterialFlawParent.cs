/*
 * Lets the parent of a material flaw remove a given MaterialFlaw.
 */
namespace Quaneren.Presentation.Nesting.Flaws
{
    public interface IMaterialFlawParent
    {
        void RemoveFlaw(MaterialFlaw flaw);
    }
}
