/*
 * Grid label bits; Both equals 3, which is Rows and Columns combined.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering
{
    [Flags]
    public enum GridLabels
    {
        None = 0,
        Rows = 1,
        Columns = 2,
        Both = 3
    }
}
