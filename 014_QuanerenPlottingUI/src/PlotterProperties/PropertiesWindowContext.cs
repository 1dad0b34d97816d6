/*
 * Wraps a PropertiesDialog for the properties window. It requires a plotter and a settings source
 * before creating the dialog and passes MakePlotter straight through to it.
 */
using System;

using Quaneren.Core;
using Quaneren.Plotting.Plotters;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public class PropertiesWindowContext : ObservableObject, IPropertiesWindow
	{
		public PropertiesWindowContext(
			Plotter plotter,
			IPresentationSettingsSource settingsSource,
			MachineVersionList versionList)
		{
			if (plotter == null)
			{
				throw new ArgumentNullException(nameof(plotter));
			}

			if (settingsSource == null)
			{
				throw new ArgumentNullException(nameof(settingsSource));
			}

			// Created once, so Dialog always returns this same instance.
			_dialog = new PropertiesDialog(plotter, settingsSource, versionList);
		}

		public Plotter MakePlotter()
		{
			return _dialog.MakePlotter();
		}

		public PropertiesDialog Dialog => _dialog;

		private readonly PropertiesDialog _dialog;
	}
}
