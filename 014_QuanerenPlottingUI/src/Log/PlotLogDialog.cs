/*
 * Shows a plotter log in a modal window and lets the user save it as a text file. ShowDialog
 * builds this view-model and a PlotLogWindow bound to it, and sets Window before showing it, so
 * the save dialog and message boxes in Save are owned by the log window. Save writes the lines
 * through PlotLogUtilities and reports the result in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.Log
{
	/// <summary>
	/// View-model for PlotLogWindow: the lines sent to and received from the plotter, which can be
	/// saved to a text file.
	/// </summary>
	public class PlotLogDialog : ObservableObject
	{
		/// <summary>
		/// Created the first time SaveCommand is read, then reused.
		/// </summary>
		private RelayCommand _saveCommand;

		public PlotLogDialog(ObservableCollection<string> log)
		{
			// A null log throws here, so Log is never null for the window's bindings.
			Log = log ?? throw new ArgumentNullException(nameof(log));
		}

		public ObservableCollection<string> Log { get; }

		public Window Window { get; set; }

		public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save));

		private void Save()
		{
			var dialog = new Microsoft.Win32.SaveFileDialog
			{
				Title = Resources.SaveLogAsJobLog,
				Filter = $"{Resources.TextFileDescription} (*.txt)|*.txt",
				DefaultExt = "txt",
				AddExtension = true
			};

			// ShowDialog returns false or null when the user cancels, and nothing is written.
			if (dialog.ShowDialog(Window) != true)
			{
				return;
			}

			// Any exception from writing, or from showing the success box, ends in the failure
			// message and does not reach the caller.
			try
			{
				// ToList takes the lines as they are now, so entries added during the write don't
				// change the file.
				PlotLogUtilities.WritePlotLogToFile(dialog.FileName, Log.ToList());
				UniformMessageBox.ShowInformation(Window, Resources.SaveLogSuccessful);
			}
			catch (Exception)
			{
				UniformMessageBox.ShowError(Window, Resources.SaveLogFailure);
			}
		}

		/// <summary>
		/// Shows the log modally over the active window.
		/// </summary>
		public static void ShowDialog(ObservableCollection<string> log)
		{
			// Null when there is no application or no window is active; the log window then opens
			// centred on the screen.
			var owner = Application.Current?.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
			var dialog = new PlotLogDialog(log);
			var window = new PlotLogWindow
			{
				DataContext = dialog,
				Owner = owner,
				WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
			};

			// Set before ShowDialog, which blocks until the window is closed.
			dialog.Window = window;
			window.ShowDialog();
		}
	}
}
