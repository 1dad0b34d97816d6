/*
 * Notch execution style: Discrete is 0 and Inline is 1.
 */
using System.Reflection;

namespace Quaneren.Core.Entities.Notches
{
    [Obfuscation(Exclude = true)]
    public enum ExecutionStyle
    {
        Discrete,
        Inline
    }
}
