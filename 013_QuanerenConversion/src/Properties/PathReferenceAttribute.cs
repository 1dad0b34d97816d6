using System;

namespace Quaneren.Conversion.Properties
{
    /// <summary>
    /// The marked parameter, field or property is a path to a file or folder; base of the
    /// ASP.NET MVC view and partial-view annotations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property), System.Reflection.Obfuscation(Exclude = true)]
    public class PathReferenceAttribute : Attribute
    {
    }
}
