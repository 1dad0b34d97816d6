using System;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// A data context that asks the property groups sharing it to expand or collapse together
    /// </summary>
    public interface IExpandablePropertyGroupEvents
    {
        /// <summary>
        /// Raised to expand or collapse every group created with this data context
        /// </summary>
        event EventHandler<ExpandPropertyGroupsEventArgs> ExpandPropertyGroups;
    }
}
