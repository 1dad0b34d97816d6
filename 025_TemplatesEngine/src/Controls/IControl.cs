/*
 * Gives a read-only view of a control: a numeric value and a variable name.
 */
namespace Templates.Engine.Controls
{
    public interface IControl
    {
        double Value { get; }
        string VariableName { get; }
    }
}
