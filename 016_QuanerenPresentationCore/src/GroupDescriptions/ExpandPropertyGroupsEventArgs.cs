using System;

namespace Quaneren.Presentation.Core.GroupDescriptions
{
    /// <summary>
    /// Event arguments requesting property groups to expand or collapse
    /// </summary>
    public class ExpandPropertyGroupsEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only after construction, so every handler given the same arguments sees the same
        /// requested state.
        /// </summary>
        private readonly bool _isExpanded;

        /// <summary>
        /// Creates the event arguments
        /// </summary>
        /// <param name="isExpanded">Whether the groups should be expanded</param>
        public ExpandPropertyGroupsEventArgs(bool isExpanded)
        {
            _isExpanded = isExpanded;
        }

        /// <summary>
        /// Whether the groups should be expanded
        /// </summary>
        public bool IsExpanded { get { return _isExpanded; } }
    }
}
