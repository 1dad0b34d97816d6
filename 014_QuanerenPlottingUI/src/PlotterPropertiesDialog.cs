/*
 * Shows the plotter properties window modally for one plotter and returns the edited plotter from
 * the window context, or null when the window closes without a true dialog result.
 */
using System.Windows;
using Quaneren.Plotting.Plotters;
using AppWindow = Quaneren.Plotting.UI.PlotterProperties.PropertiesWindow;
using WindowContext = Quaneren.Plotting.UI.PlotterProperties.PropertiesWindowContext;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI
{
	public static class PlotterPropertiesDialog
	{
		public static Plotter Show(Window owner, Plotter plotter, IPresentationSettingsSource settingsSource, MachineVersionList versionList)
		{
			WindowContext context = new WindowContext(plotter, settingsSource, versionList);
			AppWindow appWindow = new AppWindow()
			{
				DataContext = context,
				Owner = owner
			};

			bool? success = appWindow.ShowDialog();

			if (success == null || success == false)
				return null;

			return context.Dialog.Plotter;
		}
	}
}
