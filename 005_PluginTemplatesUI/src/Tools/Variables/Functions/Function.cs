/*
 * Describes one insertable formula function: display name, engine function name, description, and
 * argument and return types read from FormulaInterpreter.FunctionTypeMap. With inDegrees set, the
 * display name gains a degrees suffix.
 */
using Plugin.Templates.UI.Properties;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Plugin.Templates.UI.Tools.Variables.Functions;

public class Function
{
    public Function(string functionName, string name, string description, bool inDegrees = false)
    {
        Name = inDegrees ? $"{name} ({Resources.Degrees})" : name;
        FunctionName = functionName;
        Description = description;

        // Looked up by indexer, so functionName must be a key of the map.
        var definition = FormulaInterpreter.FunctionTypeMap[functionName];
        ArgumentType = definition.ArgumentType;
        ReturnType = definition.ReturnType;
    }

    public ValueType ArgumentType { get; private set; }
    public ValueType ReturnType { get; private set; }

    public string Name { get; private set; }
    public string FunctionName { get; private set; }
    public string Description { get; private set; }
}
