using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// An object containing group name, data context and the expanded state of the group
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class DataContextPropertyGroup : ObservableObject
    {
        private readonly string _groupName;
        private readonly object _dataContext;
        /// <summary>
        /// Groups start expanded until the data context raises ExpandPropertyGroups or the view
        /// sets IsExpanded.
        /// </summary>
        private bool _isExpanded = true;

        /// <summary>
        /// Constructor for DataContextPropertyGroup
        /// </summary>
        /// <param name="groupName">The original group name string</param>
        /// <param name="dataContext">The data context shared by the groups</param>
        public DataContextPropertyGroup(string groupName, object dataContext)
        {
            _groupName = groupName;
            _dataContext = dataContext;

            // A context without IExpandablePropertyGroupEvents gives no bulk expand or collapse.
            // The handler is never removed, so the context keeps every group it reached alive.
            var expandable = dataContext as IExpandablePropertyGroupEvents;
            if (expandable != null)
                expandable.ExpandPropertyGroups += new EventHandler<ExpandPropertyGroupsEventArgs>(Expandable_ExpandPropertyGroups);
        }

        private void Expandable_ExpandPropertyGroups(object sender, ExpandPropertyGroupsEventArgs e)
        {
            // All groups subscribed to the same context receive the same value, so they open or
            // close together.
            IsExpanded = e.IsExpanded;
        }

        /// <summary>
        /// The original group name
        /// </summary>
        public string GroupName { get { return _groupName; } }

        /// <summary>
        /// The data context
        /// </summary>
        public object DataContext { get { return _dataContext; } }

        /// <summary>
        /// Gets or sets whether the group is expanded
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }
    }
}
