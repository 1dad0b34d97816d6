/*
 * Groups items by any property value. Each non-null value is wrapped in a
 * PropertyValueGroupDescription that serves as the group name, and two names match when their
 * wrapped values are equal.
 */
using System;
using System.Windows.Data;

namespace Quaneren.PartLibrary.LibraryManagement.GroupDescriptions
{
    public class PropertyValueGroupDescription : PropertyGroupDescription
    {
        private readonly object _value;

        public PropertyValueGroupDescription(string propertyName)
            : base(propertyName)
        { }

        protected PropertyValueGroupDescription(string propertyName, object value)
            : base(propertyName)
        {
            _value = value;
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            // The "is object" test rejects only null, so items with a null property value get a
            // null group name.
            if (base.GroupNameFromItem(item, level, culture) is object value)
            {
                return new PropertyValueGroupDescription(PropertyName, value);
            }

            return null;
        }

        public override bool NamesMatch(object groupName, object itemName)
        {
            // A null on either side never matches.
            if (groupName is null || itemName is null)
            {
                return false;
            }
            // Both names are cast directly, so a group name of any other type throws
            // InvalidCastException here.
            var g = (PropertyValueGroupDescription)groupName;
            var i = (PropertyValueGroupDescription)itemName;
            // The wrapped value's own Equals decides the match, so boxed int 5 matches boxed int 5
            // but not boxed long 5.
            return g.Value.Equals(i.Value);
        }

        public object Value => _value;
    }
}
