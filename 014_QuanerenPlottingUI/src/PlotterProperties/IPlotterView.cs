using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	/// <summary>
	/// The plotter-type specific part of the properties dialog; it builds the edited plotter.
	/// </summary>
	public interface IPlotterView
	{
		/// <summary>
		/// Returns null when the entered values do not make a plotter.
		/// </summary>
		Plotter MakePlotter(
			ConnectionInfo connectionInfo,
			QueryMachineInfoResult machineInfo,
			QueryControllerSettingsResult controllerSettings);
	}
}
