/*
 * Writable plotting settings: gripper drop for vertical lines, and the selected nozzle row.
 */
using Quaneren.Core.Plotting.Printing;

namespace Quaneren.Core.Plotting
{
    public interface IPlottingCommandSettings
    {
        bool DropGripperWhenPlottingVerticalLines { get; set; }

        NozzleRowOption SelectedPrinterNozzleRow { get; set; }
    }
}
