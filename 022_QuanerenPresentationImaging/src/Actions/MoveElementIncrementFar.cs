/*
 * Base for the Shift-arrow nudges, which move ten times the normal Displacement step.
 */
namespace Quaneren.Presentation.Imaging.Actions
{
    public abstract class MoveElementIncrementFar : MoveElementIncrement
    {
        protected MoveElementIncrementFar(IEditor editor, CardinalDirection direction) : base(editor, direction){}

        protected override double Multiplier => 10;
    }
}
