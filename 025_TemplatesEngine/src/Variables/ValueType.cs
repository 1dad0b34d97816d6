/*
 * Variable value kinds, each with a Description equal to its name; other files alias it so that
 * ValueType means this enum rather than System.ValueType.
 */
using System.ComponentModel;

namespace Templates.Engine.Variables
{
    public enum ValueType
    {
        [Description("Length")]
        Length,
        [Description("Angle")]
        Angle,
        [Description("Constant")]
        Constant,
        [Description("Measured")]
        Measured,
        [Description("Text")]
        Text,
        [Description("Tool")]
        Tool
    }
}
