using System;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    /// <summary>
    /// Defines axis or coordinate-based movement types.
    /// </summary>
    [Flags]
    public enum DragAxis
    {
        /// <summary>
        /// Does not allow
        /// </summary>
        None = 0,
        /// <summary>
        /// Combine both flags (value 3) to allow free movement.
        /// </summary>
        AllowX = 1,
        AllowY = 2,
    }
}
