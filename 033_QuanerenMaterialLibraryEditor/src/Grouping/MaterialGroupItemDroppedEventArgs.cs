using System;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Arguments used to control the MaterialGroupItemDropped event.
    /// </summary>
    public class MaterialGroupItemDroppedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialGroupItemDroppedEventArgs"/> class.
        /// </summary>
        /// <param name="sourceGroup">The origin <see cref="MaterialGroupItem"/> concerned by the event.</param>
        /// <param name="destinationGroup">The destination <see cref="MaterialGroupItem"/> concerned by the event.</param>
        public MaterialGroupItemDroppedEventArgs(MaterialGroupItem sourceGroup, MaterialGroupItem destinationGroup)
        {
            // Both values are kept as given; no null check is done here.
            SourceGroup = sourceGroup;
            DestinationGroup = destinationGroup;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the origin <see cref="MaterialGroupItem"/> concerned by the event.
        /// </summary>
        public MaterialGroupItem SourceGroup { get; }

        /// <summary>
        /// Gets the destination <see cref="MaterialGroupItem"/> concerned by the event.
        /// </summary>
        public MaterialGroupItem DestinationGroup { get; }

        #endregion Properties
    }
}
