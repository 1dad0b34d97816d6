using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	/// <summary>
	/// Data context of the properties window; Save keeps the window open when it returns null.
	/// </summary>
	public interface IPropertiesWindow
	{
		Plotter MakePlotter();
	}
}
