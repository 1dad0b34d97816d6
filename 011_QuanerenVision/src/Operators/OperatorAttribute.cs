using System;

namespace Quaneren.Core.Operators
{
    /// <summary>
    /// Marks a class as an operator of the given category (the settings XML builders and readers
    /// carry it); a marker only, read by nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class OperatorAttribute : Attribute
    {
        public OperatorAttribute(OperatorCategory category)
        {
            Category = category;
        }

        public OperatorCategory Category { get; }
    }

    public enum OperatorCategory
    {
        Builder
    }
}
