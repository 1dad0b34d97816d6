/*
 * Checks that Reset sets ShowPostPlotDialog back to PlottingSettings.ShowPostPlotDialogDefault
 * after it has been turned off.
 */
using Quaneren.Plotting.UI;
using Xunit;

namespace Quaneren.Tests.PlottingUI
{
    public class PlottingSettingsTests
    {
        [Fact]
        public void ResetTurnsThePostPlotDialogBackOn()
        {
            var settings = new PlottingSettings();
            settings.ShowPostPlotDialog = false;

            settings.Reset();

            Assert.Equal(PlottingSettings.ShowPostPlotDialogDefault, settings.ShowPostPlotDialog);
        }
    }
}
