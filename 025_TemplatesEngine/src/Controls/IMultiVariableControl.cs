/*
 * Returns a control in which mentions of oldVariableName are renamed to newVariableName.
 */
namespace Templates.Engine.Controls
{
    public interface IMultiVariableControl
    {
        IMultiVariableControl ReplaceVariableMentions(string oldVariableName, string newVariableName);
    }
}
