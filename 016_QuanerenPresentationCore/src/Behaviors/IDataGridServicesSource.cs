using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interface that provides request sources for a source to request a control or action is to be performed.
    /// </summary>
    public interface IDataGridServicesSource : IFocusRequestSource
    {
        /// <summary>
        /// Raised when the source requests an edit mode change on the grid.
        /// </summary>
        event EventHandler<DataGridEditModeByRequestEventArgs> EditModeRequsted;
        
        /// <summary>
        /// Raised when a column header's sort direction changes.
        /// </summary>
        event EventHandler<DataGridChangeSortDirectionEventArgs> HeaderSortDirectionChanged;
    }
}
