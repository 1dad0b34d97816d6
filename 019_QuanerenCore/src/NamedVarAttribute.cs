using System;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Quaneren.Core
{
    /// <summary>
    /// This class defines an attribute used for an adaptive numerical interface for naming
    /// properties of classes.  This class enables support for expression evaluation and
    /// binding with UI components.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true), Obfuscation(Exclude = true)]
    internal sealed class NamedVarAttribute : Attribute
    {
        //Instance variable for Name OR Alias
        private string _strName;

        /// <summary>
        /// Name under which the property is registered; registering one property more than once
        /// gives it several aliases.
        /// </summary>
        public NamedVarAttribute(string strName)
        {
            this._strName = strName;
        }

        public string Name
        {
            get { return _strName; }
            set { _strName = value; }
        }
    }
}
