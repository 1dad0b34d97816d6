/*
 * Lists what a control label can show; Both carries the description VariableNameAndValue.
 */
using System.ComponentModel;

namespace Templates.Engine.Utilities
{
    public enum ControlLabelFormat
    {
        [Description("VariableName")]
        VariableName,
        [Description("Value")]
        Value,
        [Description("VariableNameAndValue")]
        Both
    }
}
