using System;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// A data context whose property groups can be expanded or collapsed all at once.
    /// </summary>
    public interface IExpandablePropertyGroupEvents
    {
        event EventHandler<ExpandPropertyGroupsEventArgs> ExpandPropertyGroups;
    }
}
