/*
 * Writable label settings: the selected label template and the last label convey delay.
 */
using Quaneren.Core.Plotting.Printing;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public interface ILabelPrintingSettings
    {
        LabelTemplate SelectedLabelTemplate { get; set; }

        int LastLabelConveyDelay { get; set; }
    }
}
