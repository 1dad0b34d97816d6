using System;

namespace Quaneren.Core
{
    /// <summary>Names a property for the expression interface; a property may carry several names.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    internal sealed class NamedVarAttribute : Attribute
    {
        public NamedVarAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
