using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Defines options for focusing and editing new data grid items.
    /// </summary>
    [Flags]
    public enum DataGridFocusAndEditOnNewItemFlags
    {
        None = 0,
        /// <summary>
        /// Values are powers of two so options combine; None must stay zero.
        /// </summary>
        DoNotEditOnCollectionChange = 1,
    }
}
