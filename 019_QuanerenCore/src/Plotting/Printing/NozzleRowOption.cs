/*
 * Printer nozzle row: A, B or Both. The Description of Both is RowAAndB.
 */
using System.ComponentModel;

namespace Quaneren.Core.Plotting.Printing
{
    public enum NozzleRowOption
    {
        [Description("RowA")]
        RowA,
        [Description("RowB")]
        RowB,
        [Description("RowAAndB")]
        Both
    }
}
