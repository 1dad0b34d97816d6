using System;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Defines a synchronized collection and its behavior for multiple lists, contexts, etc.
    /// </summary>
    /// <remarks>
    /// Requires the <see cref="IDataGridSynchronizationItem"/> interface for assignment as a <see cref="DataGridSynchronizationContextBehavior"/> behavior, along with the <see cref="DataGridManageSelectionBehavior"/> behavior if selection functionality is desired.
    /// </remarks>
    public interface IDataGridSynchronizationContext
    {
        /// <summary>
        /// Call Cleanup on each item before this collection is rebuilt, or left-over references
        /// break selection.
        /// </summary>
        ObservableCollection<IDataGridSynchronizationItem> Collection { get; }

        /// <summary>
        /// One event asks the grid to synchronize its selected items, the other to clear them.
        /// </summary>
        event EventHandler SynchronizeDataGridSelectedItemsRequested;
        event EventHandler ClearDataGridSelectedItemsRequested;
    }
}
