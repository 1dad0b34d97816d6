using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;

namespace Quaneren.UI.Wpf
{
    /// <summary>
    /// Marks a public handler of a CommandCollection as the handler of one command per member of
    /// an enum, each named after the member. Collection names a property of the collection that
    /// gathers those commands (an ICollection of ICommand).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class UISetEnumCommandAttribute : Attribute
    {
        public UISetEnumCommandAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; private set; }

        public string Collection { get; set; }

        /// <summary>The collection named by Collection on the owner; null when none is named.</summary>
        public ICollection<ICommand> GetCollection(object owner)
        {
            if (string.IsNullOrEmpty(Collection))
                return null;
            PropertyInfo property = owner.GetType().GetProperty(Collection, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property == null)
                throw new InvalidOperationException("No collection " + Collection + " in " + owner.GetType().Name + ".");
            return property.GetValue(owner, null) as ICollection<ICommand>;
        }
    }
}
