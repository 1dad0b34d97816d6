using System;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Arguments used to control the GroupAdded and GroupRemoved events.
    /// </summary>
    public class MaterialGroupItemEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialGroupItemEventArgs"/> class.
        /// </summary>
        /// <param name="previousParentItem">The previous parent of the <see cref="MaterialGroupItem"/> concerned by the event.</param>
        /// <param name="item">The concerned <see cref="MaterialGroupItem"/> concerned by the event.</param>
        /// <param name="index">The index of the removed <see cref="MaterialGroupItem"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        public MaterialGroupItemEventArgs(MaterialGroupItem previousParentItem, MaterialGroupItem item, int index = -1)
        {
            // The previous parent may be null, as in the add and remove events raised by
            // MaterialGroupItem.
            PreviousParentItem = previousParentItem;
            Item = item ?? throw new ArgumentNullException(nameof(item));
            // Index defaults to -1 when no position applies; removals pass the position the group
            // held before it was removed.
            Index = index;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the previous parent of the <see cref="MaterialGroupItem"/> concerned by the event.
        /// </summary>
        public MaterialGroupItem PreviousParentItem { get; }

        /// <summary>
        /// Gets the concerned <see cref="MaterialGroupItem"/> concerned by the event.
        /// </summary>
        public MaterialGroupItem Item { get; }

        /// <summary>
        /// Gets the index of the removed <see cref="MaterialGroupItem"/>.
        /// </summary>
        public int Index { get; }

        #endregion Properties
    }
}
