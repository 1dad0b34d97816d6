using System;
using System.Globalization;
using System.Windows.Data;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// Provides grouping by a given property value, passing a shared data context to each group
    /// </summary>
    public class DataContextPropertyGroupDescription
        : PropertyGroupDescription
    {
        private readonly object _dataContext;

        /// <summary>
        /// Creates a group description with a given property name and data context
        /// </summary>
        /// <param name="propertyName">The name of the property containing the group name</param>
        /// <param name="dataContext">The data context shared by the groups</param>
        public DataContextPropertyGroupDescription(string propertyName, object dataContext)
            : base(propertyName)
        {
            // The same context object goes to every group created, which lets one
            // ExpandPropertyGroups event reach all of them.
            _dataContext = dataContext;
        }

        /// <summary>
        /// Converts the grouping property value to a DataContextPropertyGroup object
        /// </summary>
        /// <param name="item">Grouping Property Value</param>
        /// <param name="level">The relative level of the group</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>DataContextPropertyGroup Object or null</returns>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            // Non-string values become null through the cast; null, empty or whitespace names
            // yield no group object.
            var groupName = base.GroupNameFromItem(item, level, culture) as string;
            if (!String.IsNullOrWhiteSpace(groupName))
                return new DataContextPropertyGroup(groupName, _dataContext);

            return null;
        }

        /// <summary>
        /// Checks if the DataContextPropertyGroup object of the group and item match
        /// </summary>
        /// <param name="groupName">The object representing the group</param>
        /// <param name="itemName">The object representing the name of the item being checked</param>
        /// <returns>True if they match false if they don't match</returns>
        public override bool NamesMatch(object groupName, object itemName)
        {
            // A null argument passes the cast and matches only another null; any other type
            // fails the cast.
            var itg = (DataContextPropertyGroup)groupName;
            var iti = (DataContextPropertyGroup)itemName;
            if (itg == null || iti == null)
                return ReferenceEquals(itg, iti);

            // Only the name is compared, since all groups share one context; equality is
            // case-sensitive and ordinal.
            return itg.GroupName == iti.GroupName;
        }

        /// <summary>
        /// The data context
        /// </summary>
        public object DataContext { get { return _dataContext; } }
    }
}
