/*
 * Bit flags for a grid color preset that can be combined; All sets both defined bits and Default
 * sets none.
 */
using System;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data
{
    [Flags]
    public enum GridColorPresetFlags
    {
        Default = 0,
        LinkFontColorSelections = 1 << 0,
        LockAllColorSelections = 1 << 1,
        All = LinkFontColorSelections | LockAllColorSelections,
    }
}
