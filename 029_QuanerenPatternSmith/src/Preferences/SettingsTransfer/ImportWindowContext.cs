/*
 * Builds the import dialog's context from a settings zip archive and carries out the import. The
 * constructor looks up each settings group's entry names in the archive. A group becomes
 * checkable, and starts checked, only when at least one of its entries is present.
 * ImportSettingsReadFromArchive refuses to run while documents are open, lets the user pick a file
 * and shows the import dialog. It can export a backup archive, then copies each selected target
 * file into a temp backup directory before extracting the matching entry over it. On an exception
 * it copies the backups back, and it returns flags naming the groups that were replaced, or None.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Documents;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using Unity;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
	/// <summary>
	///     Creates and handles a context for the <see cref="ImportWindow"/>
	/// </summary>
	public sealed class ImportWindowContext : ImportExportWindowContext
	{
		/// <summary>
		/// These get-only properties are assigned only in the constructor and replace the base
		/// class's constant true, so the Preferences tri-state and its setter only consider groups
		/// found in the archive.
		/// </summary>
		public override bool PreferencesCheckable { get; }
		
		public override bool PatternSmithSettingsCheckable { get; }

		public override bool MaterialLibrarySettingsCheckable { get; }

		public override bool MaterialLibraryServerSettingsCheckable { get; }

		public override bool PlottersCheckable { get; }

		public override bool PlottingSettingsCheckable { get; }

		public override bool ToolsCheckable { get; }

		public override bool DockingLayoutSettingsCheckable { get; }

		public override bool VisionSystemSettingsCheckable { get; }



		/// <summary>
		///     Indicates whether current settings should be backuped before the import
		/// </summary>
		public bool BackupSettings { get; set; }

		/// <summary>
		///		Initializes the context from the entries found in <paramref name="archive"/>
		/// </summary>
		public ImportWindowContext(ZipArchive archive)
		{
			// Any one entry is enough: an archive holding only the seam allowance presets still
			// enables the whole group, and absent entries are skipped later during extraction.
			PatternSmithSettingsCheckable = archive.GetEntry(PSUserSettings.EntryName) != null || archive.GetEntry(SeamAllowance.EntryName) != null || archive.GetEntry(PdfLayer.EntryName) != null || archive.GetEntry(AutoReplace.EntryName) != null;
			// The backing field is written directly, so no change notifications are raised during
			// construction; a group absent from the archive starts unchecked.
			_patternSmithSettings = PatternSmithSettingsCheckable;

			DockingLayoutSettingsCheckable = archive.GetEntry(MainWindowLayout.EntryName) != null || archive.GetEntry(RevolverLayout.EntryName) != null || archive.GetEntry(SlicerLayout.EntryName) != null || archive.GetEntry(TemplatesLayout.EntryName) != null || archive.GetEntry(PatternEditorLayout.EntryName) != null|| archive.GetEntry(MlLayout.EntryName) != null ;
			_dockingLayoutSettings = DockingLayoutSettingsCheckable;

			PlottingSettingsCheckable = archive.GetEntry(PlottingOptions.EntryName) != null || archive.GetEntry(SortingOptions.EntryName) != null;
			_plottingSettings = PlottingSettingsCheckable;

			ToolsCheckable = archive.GetEntry(ToolsXml.EntryName) != null || archive.GetEntry(PriorityList.EntryName) != null;
			_tools = ToolsCheckable;

			MaterialLibrarySettingsCheckable = archive.GetEntry(MlUserSettings.EntryName) != null;
			_materialLibrarySettings = MaterialLibrarySettingsCheckable;

			MaterialLibraryServerSettingsCheckable = archive.GetEntry(MlsUserSettings.EntryName) != null;
			_materialLibraryServerSettings = MaterialLibraryServerSettingsCheckable;

			PlottersCheckable = archive.GetEntry(PlottersList.EntryName) != null;
			_plotters = PlottersCheckable;

			VisionSystemSettingsCheckable = archive.GetEntry(CallabexDevice.EntryName) != null;
			_visionSystemSettings = VisionSystemSettingsCheckable;

			// With an empty archive every group is false, so the master checkbox is disabled and
			// OkButtonEnabled is false.
			PreferencesCheckable = PatternSmithSettingsCheckable || MaterialLibrarySettingsCheckable || MaterialLibraryServerSettingsCheckable || PlottersCheckable || PlottingSettingsCheckable || ToolsCheckable || DockingLayoutSettingsCheckable || VisionSystemSettingsCheckable;
		}

		/// <summary>
		///     Imports settings from an archive chosen by the user.
		/// </summary>
		public static UpdatedSettings ImportSettingsReadFromArchive(Window preferenceWindow)
		{
			var updatedSettings = UpdatedSettings.None;

			// Import is refused while any document is open; nothing is changed and None is
			// returned.
			if (Composition.ApplicationContainer.Default.Resolve<DocumentManager>().Documents.Any())
			{
				UniformMessageBox.ShowWarning(preferenceWindow, PatternSmith.Properties.Resources.ImportCloseAllSettings);
				return updatedSettings;
			}

			var dlg = new OpenFileDialog
					{
						Filter = Filter,
						InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
					};

			// Cancelling the file dialog returns None before any file or directory is touched.
			if (dlg.ShowDialog() != true) return updatedSettings;
			// Declared outside the try so the catch block can restore the selected containers; if
			// the failure happens before they are generated, the list is empty and nothing is
			// restored.
			var backUpTempList = new List<FilePathContainer>();

			try
			{
				// The archive is opened without sharing, so no other process can change it during
				// import. The calls 3 and 100 are passed through to CallabexOpenStream as given.
				using (var fileResponse = FileUtilities.CallabexOpenStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
				using (var archive = new ZipArchive(fileResponse.Stream, ZipArchiveMode.Read))
				{
					var importWindowContext = ImportExportDialog.ShowImport(archive, preferenceWindow);

					// Null means the user cancelled the import dialog.
					if (importWindowContext == null)
						return updatedSettings;

					var backUpSuccess = true;
					if (importWindowContext.BackupSettings)
					{
						// The backup archive is written before anything is overwritten; if it
						// fails, the import stops and returns None.
						backUpSuccess = ExportWindowContext.ExportSettingsCreateArchive(preferenceWindow, false);
					}

					if (!backUpSuccess)
						return updatedSettings;

					// Clears leftovers so the rollback copies come only from this import.
					if (Directory.Exists(BackUpDirPath))
						Directory.Delete(BackUpDirPath, true);
					Directory.CreateDirectory(BackUpDirPath);

					backUpTempList = importWindowContext.GenerateContainers();
					// Each checked group adds its own flag, e.g. PatternSmithSettings and Tools
					// checked yields PatternSmithPreferences | ToolPreferences.
					if (importWindowContext.PatternSmithSettings)
						updatedSettings |= UpdatedSettings.PatternSmithPreferences;
					if (importWindowContext.MaterialLibrarySettings)
						updatedSettings |= UpdatedSettings.MaterialLibraryPreferences;
					if (importWindowContext.MaterialLibraryServerSettings)
						updatedSettings |= UpdatedSettings.MaterialLibraryServerPreferences;
					if (importWindowContext.Plotters)
						updatedSettings |= UpdatedSettings.PlottersCollection;
					if (importWindowContext.PlottingSettings)
						updatedSettings |= UpdatedSettings.PlottingSettings;
					if (importWindowContext.Tools)
						updatedSettings |= UpdatedSettings.ToolPreferences;
					if (importWindowContext.DockingLayoutSettings)
						updatedSettings |= UpdatedSettings.DockingLayout;
					if (importWindowContext.VisionSystemSettings)
						updatedSettings |= UpdatedSettings.VisionSystem;

					foreach (var container in backUpTempList)
					{
						// Copy all files to backup directory.
						Directory.CreateDirectory(Path.GetDirectoryName(container.BackupFilePath));
						// Only existing targets get a backup copy, and the catch block restores
						// only files that have one.
						if (File.Exists(container.SourceFilePath))
							File.Copy(container.SourceFilePath, container.BackupFilePath, true);

						var entry = archive.GetEntry(container.EntryName);

						// A selected entry missing from the archive leaves the current file
						// unchanged.
						if (entry == null)
							continue;

						entry.ExtractToFile(container.SourceFilePath, true); // Overwrites existing files
					}

					// MlLayout belongs to the Material Library editor, so a layout import also
					// makes that running application reload.
					if (importWindowContext.MaterialLibrarySettings || importWindowContext.DockingLayoutSettings)
						RemoteControlPipe.ReloadEnvironment(MaterialLibrary.Editor.Composition.ApplicationContainer.ApplicationNameNoVersion, MaterialLibrary.Editor.Composition.ApplicationContainer.RemoteControlPipeName);
					if (importWindowContext.MaterialLibraryServerSettings)
						RemoteControlPipe.ReloadEnvironment(MaterialLibrary.Server.Composition.ApplicationContainer.ApplicationNameNoVersion, MaterialLibrary.Server.Composition.ApplicationContainer.RemoteControlPipeName);

					UniformMessageBox.ShowInformation(preferenceWindow, Quaneren.Presentation.Core.Properties.Resources.SettingsImportSuccessful);
				}
			}
			catch (Exception exception)
			{
				if (Directory.Exists(BackUpDirPath))
				{
					// Copies each backup over its target, recreating the target folder first so
					// the copy cannot fail on a removed directory.
					foreach (var container in backUpTempList)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(container.SourceFilePath));
						if (File.Exists(container.BackupFilePath))
							File.Copy(container.BackupFilePath, container.SourceFilePath, true);
					}
				}
				// A failed import reports None even if some groups had already been extracted
				// before being restored.
				updatedSettings = UpdatedSettings.None;
				Logger.LogException(exception, null, null, null);
				UniformMessageBox.ShowError(preferenceWindow, PatternSmith.Properties.Resources.ImportSettingsFailedMessage);
			}
			finally
			{
				// The finally block also runs for returns inside the try, such as a cancelled
				// import dialog or a failed backup, so the temp directory is removed on those
				// paths too.
				if (Directory.Exists(BackUpDirPath))
					Directory.Delete(BackUpDirPath, true);
			}

			return updatedSettings;
		}
	}
}
