/*
 * Builds and shows the modal preferences window, then keeps or rolls back the shared AppSettings
 * depending on how the window closed. ShowDialog creates the option pages and their window context
 * and keeps the window in a static field so the reset, import and export commands can reach it. It
 * also snapshots a few settings and blocks until the window closes. On acceptance it saves, lets
 * pages save their own content and reacts to changes in the snapshotted values; on cancel it
 * reloads settings, discarding edits. Reset and import can cancel the open window and show a fresh
 * one.
 */
using System;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Crashing;
using Quaneren.PatternSmith.DataCollection;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Preferences.Options;
using Quaneren.PatternSmith.Preferences.Options.ImportExport;
using Options = Quaneren.PatternSmith.Preferences.Options;
using Microsoft.Win32;
using Import = Quaneren.PatternSmith.Preferences.Options.ImportExport.Import;


namespace Quaneren.PatternSmith.Preferences
{
	public static class PreferencesDialog
	{
		/// <summary>
		/// Set only while a dialog is shown; the command handlers below dereference it, so they
		/// rely on being invoked from the open dialog.
		/// </summary>
		static Window _preferenceWindow;
		
		public static PreferencesWindowContext PreferencesWindowContext => _preferenceWindow?.DataContext as PreferencesWindowContext;

		/// <summary>
		/// Key passed to DisableOnInvalidText; the window context unregisters text boxes under it
		/// every time the selected option changes.
		/// </summary>
		public static readonly object PreferencesValidationKey = new object();
		
		/// <summary>
		/// Closing as cancelled before Reset keeps the old pages from taking the save path over the
		/// reset values; the dialog is then reopened over the same owner with freshly built pages.
		/// </summary>
		private static void ResetSettings()
		{
			MessageBoxResult result = UniformMessageBox.ShowConfirmation(Properties.Resources.ResetAllPreferencesWarning);
			if (result == MessageBoxResult.No)
				return;

			_preferenceWindow.DialogResult = false;
			_preferenceWindow.Close();
			AppSettings.Default.Reset();

			ShowDialog(_preferenceWindow.Owner);
		}
		
		private static void ImportSettings()
		{
			// None means nothing was imported, so the dialog stays open and untouched.
			var updatedSettings = SettingsTransfer.ImportWindowContext.ImportSettingsReadFromArchive(_preferenceWindow);
			if (updatedSettings == SettingsTransfer.UpdatedSettings.None)
				return;

			// Flags are tested separately because one import can update several groups at once.
			if (updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.DockingLayout))
			{
				SettingsManager.OnApplicationLayoutChanged();
			}

			if (updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.ToolPreferences))
			{
				SettingsManager.OnApplicationToolboxChanged();
			}

			if (updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.PlottersCollection))
			{
				// Reload comes before OnPlottersChanged so listeners read the reloaded values.
				AppSettings.Default.Reload();
				SettingsManager.OnPlottersChanged();
			}

			if (updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.PlottingSettings))
			{
				SettingsManager.OnPlottingOptionsChanged();
			}

			if (updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.PatternSmithPreferences))
			{
				SettingsManager.OnApplicationPreferencesChanged();
				// Avoids a second Reload when the plotters branch already did one.
				if(!updatedSettings.HasFlag(SettingsTransfer.UpdatedSettings.PlottersCollection))
					AppSettings.Default.Reload();
				
				// The open pages still hold the old preferences, so the dialog is cancelled, the
				// persisted theme applied, and a new dialog shown over the main window, whatever
				// the original owner was.
				_preferenceWindow.DialogResult = false;
				_preferenceWindow.Close();
				
				UniformThemeManager.ApplyPersistedTheme();

				ShowDialog(Application.Current.MainWindow);
			}
		}

		private static void ExportSettings()
		{
			SettingsTransfer.ExportWindowContext.ExportSettingsCreateArchive(_preferenceWindow, true);
		}

		/// <summary>
		/// Closing the owner is only the trigger; the launch waits for the Closed event, so a close
		/// that gets cancelled starts nothing.
		/// </summary>
		private static void RestartApplicationOnConfirmation(Window ownerWindow)
		{
			MessageBoxResult result = UniformMessageBox.ShowConfirmation(ownerWindow, Properties.Resources.ApplicationRestartRequiredMessage);
			if (result == MessageBoxResult.No)
				return;

			ownerWindow.Closed += Window_Closed;
			ownerWindow.Closing += Window_Closing;
			ownerWindow.Close();
		}
		
		private static void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A completed close leaves the handlers for Window_Closed; a cancelled one unhooks
			// both so a later, unrelated close does not launch anything.
			if(!e.Cancel)
				return;
			
			Window window = (Window)sender;
			window.Closed -= Window_Closed;
			window.Closing -= Window_Closing;
		}

		private static void Window_Closed(object sender, EventArgs e)
		{
			ProcessLauncher.Open();
		}

		/// <summary>
		/// Returns true only when the user accepted; selectedOptionType, when given, preselects the
		/// first page whose runtime type matches it exactly.
		/// </summary>
		public static bool ShowDialog(Window ownerWindow, Type selectedOptionType = null)
		{
			// Only a main-window owner gets the restart prompt after a culture change; the flag is
			// also handed to the General page.
			bool isMainWindow = (ownerWindow == ApplicationContainer.MainWindow);
			
			// One proxy shared by the window context and every page constructed with it.
			var requestWindowReferenceProxy = new RequestWindowReferenceProxy();
			// Pages appear in this order; without a matching selectedOptionType the first
			// non-header entry is selected.
			var model = new PreferencesWindowContext(requestWindowReferenceProxy, new OptionItemContext[]
				{
					new Options.General(requestWindowReferenceProxy, isMainWindow),
					new Import(),
					new PatternOptimization(),
					new Export(),
					new Options.MaterialLibrary(),
					new Options.Project.Heading(),
					new Options.Project.General(requestWindowReferenceProxy),
					new Options.Project.Nesting(),
					new Options.Editor.Heading(),
					new Options.Editor.General(),
					new Options.Editor.Grid(),
					new Options.Editor.Snapping(),
					new Options.Hardware.Heading(),
					new Options.Hardware.VisionSystem(requestWindowReferenceProxy),
					new Options.Hardware.Projector(requestWindowReferenceProxy),
					new Options.Plugins.Heading(),
					new Options.Plugins.CadShotMobile(requestWindowReferenceProxy),
					new Options.Plugins.HideShot(),
					new Options.Plugins.PrintedGraphics(),
					new Options.Plugins.Templates(),
				}, selectedOptionType)
			{
				// These handlers reach the window through _preferenceWindow, which is assigned
				// just below and cleared after the dialog returns.
				ResetAllCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ResetSettings),
				ImportSettingsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ImportSettings),
				ExportSettingsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExportSettings),
			};
			
			_preferenceWindow = new PreferencesWindow()
			{
				Owner = ownerWindow,
				DataContext = model 
			};

			// Saving here also sets the baseline that a cancelled dialog's Reload returns to, with
			// IsExporting already false.
			AppSettings.Default.GerberOptions.IsExporting = false;
			AppSettings.Default.Save();

			// Culture, projector power option and data collection flag are snapshotted to detect
			// changes after acceptance.
			string cultureName = AppSettings.Default.UiCulture;
			
			bool turnOnProjectorWhenTakingPicture = AppSettings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture;
			
			// Disable plotter changed logging before opening the dialog, since we reload the settings at the end in case the user cancels them
			AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged -= UserPlottingInfo.DataCollectionSettings_SettingsChanged;
			bool dataCollection = AppSettings.Default.DataCollectionSettings.EnableDataCollection;

			// Blocks until the window closes; a null result is handled like cancel.
			bool? dialogResult = _preferenceWindow.ShowDialog();
			// The selected page is deactivated and the static reference cleared before settings
			// are applied, so PreferencesWindowContext reads null from here on.
			model.Cleanup();
			_preferenceWindow = null;

			if (dialogResult.HasValue && dialogResult.Value)
			{
				// Settings are saved and change listeners notified before the pages save their own
				// content.
				AppSettings.Default.Save();
				AppSettings.Default.OnSettingsChanged();
				
				model.SaveOptionContent();

				// Projector power is toggled only when this option changed while the dialog was
				// open.
				if (turnOnProjectorWhenTakingPicture !=
				    AppSettings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture)
				{
					CallabexProjectorsUtilities.ToggleSavedProjectorPower(ownerWindow,
						ApplicationContainer.ApplicationDataPath,
						AppSettings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture);
				}
				
				// The logging handler is reattached on both outcomes; here it happens before the
				// data collection comparison.
				AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged += UserPlottingInfo.DataCollectionSettings_SettingsChanged;
				if(dataCollection != AppSettings.Default.DataCollectionSettings.EnableDataCollection)
				{
					AppSettings.Default.DataCollectionSettings.EnableDataCollection = AppSettings.Default.DataCollectionSettings.EnableDataCollection;
				}

				// A culture change made in a dialog owned by another window is saved but prompts
				// no restart.
				if (isMainWindow && cultureName != AppSettings.Default.UiCulture)
				{
					RestartApplicationOnConfirmation(ApplicationContainer.MainWindow);
				}

				return true;
			}
			else
			{
				// Restores the values saved just before the window opened, discarding edits made
				// in the dialog.
				AppSettings.Default.Reload();
				AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged += UserPlottingInfo.DataCollectionSettings_SettingsChanged;
			}
			
			return false;
		}
		
	}

}
