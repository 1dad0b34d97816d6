using System;
using System.Globalization;
using System.Windows.Data;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// Provides auto-grouping by a given property value
    /// </summary>
    public class ImageResolvePropertyGroupDescription
        : PropertyGroupDescription
    {
        private readonly Func<string, string> _resolveFunction;

        /// <summary>
        /// Creates an auto group description with a given property name
        /// </summary>
        /// <param name="propertyName">The name of the property containing the group name</param>
        public ImageResolvePropertyGroupDescription(string propertyName, Func<string, string> resolveFunction)
            : base(propertyName)
        {
            _resolveFunction = resolveFunction;
        }

        /// <summary>
        /// Converts the grouping property value to a ImageResolveProperty object
        /// </summary>
        /// <param name="item">Grouping Property Value</param>
        /// <param name="level">The relative level of the group</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>ImageResolveProperty Object or null</returns>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {

            // The value read through the base property path is used only if it is a string; any
            // other type becomes null here and ends at the null return.
            var groupName = base.GroupNameFromItem(item, level, culture) as string;
            // Null, empty or whitespace-only names produce no group object, so such items get a
            // null group name.
            if(!String.IsNullOrWhiteSpace(groupName))
                return new ImageResolvePropertyGroup(groupName, ResolveFunction);

            return null;
        }

        /// <summary>
        /// Checks if the ImageResolveProperty object of the group and item match
        /// </summary>
        /// <param name="groupName">The object in the PropertyGroup that represents the Group the item name is being checked against</param>
        /// <param name="itemName">The object representing the name of the item being checked</param>
        /// <returns>True if they match false if they don't match</returns>
        public override bool NamesMatch(object groupName, object itemName)
        {
            // A null argument passes the cast and matches only another null; any other type
            // fails the cast itself.
            var itg = (ImageResolvePropertyGroup)groupName;
            var iti = (ImageResolvePropertyGroup)itemName;

            // Each item gets a new group object, so groups match by name only, with case-sensitive
            // ordinal equality: "Cut" and "cut" form separate groups.
            return itg?.GroupName == iti?.GroupName;
        }

        /// <summary>
        /// The resolution function
        /// </summary>
        public Func<string, string> ResolveFunction { get { return _resolveFunction; } }
    }
}
