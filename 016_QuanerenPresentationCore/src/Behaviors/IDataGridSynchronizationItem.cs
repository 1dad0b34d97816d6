namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Defines methods for the items that compose a synchronized collection.
    /// </summary>
    public interface IDataGridSynchronizationItem
    {
        /// <summary>
        /// Determines if the item is to be synchronized with another context (selecting corresponding contexts in another <see cref="DataGrid"/> and vice versa or not).
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Clears provided context events and reference.
        /// </summary>
        /// <remarks>
        /// Required to clear left over references, especially when rebuilding the synchronization context list so that selection works properly.
        /// </remarks>
        void Cleanup();
    }
}
