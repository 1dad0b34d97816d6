using System;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// The modifier keys an editor currently holds down; actions set and clear them as the keys go
    /// down and up.
    /// </summary>
    [Flags]
    public enum ModifierFlags
    {
        None = 0,
        Ctrl = 1,
        Alt = 2,
        Shift = 4
    }
}
