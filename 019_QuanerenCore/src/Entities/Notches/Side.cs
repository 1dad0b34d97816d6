using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Entities.Notches
{
    /// <summary>
    /// Distinct from Quaneren.Core.Patterns.Side. The two share a name in separate namespaces.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum Side
    {
        [Description("Internal")]
        Internal,
        [Description("External")]
        External
    }
}
