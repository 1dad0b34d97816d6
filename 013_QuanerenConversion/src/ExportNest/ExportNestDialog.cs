/*
 * View model for the nest export options. The constructor copies the stored ExportNestSettings
 * into its own properties and wraps each nest of the current material. The static ShowDialog shows
 * the window only when the settings ask for it. In that case, once the window closes, it copies
 * the edited values back into the settings. It then builds an ExportNestResult from the view
 * model's values and the nests left ticked for export.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Core;
using Quaneren.Conversion.Gbr;

namespace Quaneren.Conversion.ExportNest
{
	public class ExportNestDialog: ObservableObject
	{
		public ExportNestDialog(PresentationProject project, ExportNestSettings settings, IExportNestFileSettings fileSettings)
		{
			Settings = fileSettings;
			_saveToSeparateFiles = settings.SaveToSeparateFiles;
			_addMaterialNameToFileName = settings.AddMaterialNameToFileName;
			NestGap = settings.NestGap;
			_nestSelection = settings.NestSelection;
			
			AlwaysShowDialog = settings.ShowExportOptionsDialog;
			// Lists every nest of the current material. A nest is flagged as current when
			// References returns true for project.CurrentNest, which appends the "current" label
			// to its display name.
			Nests = project.CurrentMaterialNests.Select(n => new ExportableNest(n, n.References(project.CurrentNest))).ToList();
		}

		public IExportNestFileSettings Settings { get; } 
		public IPresentationUnitSettings SettingsSource => Settings.SettingsSource;


		public IReadOnlyList<ExportableNest> Nests { get; }
		public bool AlwaysShowDialog { get; set; }

		private bool _saveToSeparateFiles;
		public bool SaveToSeparateFiles { get => _saveToSeparateFiles; set => Set(() => SaveToSeparateFiles, ref _saveToSeparateFiles, value); }
		/// <summary>
		/// True only when the file settings are GerberOptions, which lets the view hide the
		/// separate-files choice for that format.
		/// </summary>
		public bool HideSaveToSeparateFiles => Settings is GerberOptions;
		private bool _addMaterialNameToFileName;
		public bool AddMaterialNameToFileName { get => _addMaterialNameToFileName; set => Set(() => AddMaterialNameToFileName, ref _addMaterialNameToFileName, value); }

		/// <summary>
		/// Plain auto-property with no change notification, unlike the other options.
		/// </summary>
		public double NestGap { get; set; }
		private NestSelection _nestSelection;
		public NestSelection NestSelection
		{
			get => _nestSelection;
			set => Set(() => NestSelection, ref _nestSelection, value);
		}

		public static bool ShowDialog(Window owner, PresentationProject project, ExportNestSettings settings, IExportNestFileSettings fileSettings, out ExportNestResult result)
		{
			ExportNestDialog viewModel = new ExportNestDialog(project, settings, fileSettings);
			// Stays true when the window is skipped. The caller then gets a result built from the
			// stored settings, with every nest exported because Export defaults to true.
			bool closed = true;
			if (settings.ShowExportOptionsDialog)
			{
				var window = new ExportNestWindow
				{
					Owner = owner,
					DataContext = viewModel,
				};
				// A null DialogResult counts as false.
				closed = window.ShowDialog() ?? false;

				settings.ShowExportOptionsDialog = viewModel.AlwaysShowDialog;
				settings.SaveToSeparateFiles = viewModel.SaveToSeparateFiles;
				settings.AddMaterialNameToFileName = viewModel.AddMaterialNameToFileName;
				
				settings.NestGap = viewModel.NestGap;
				settings.NestSelection = viewModel.NestSelection;
			}

			// Only nests whose Export flag is still set go into the result.
			result = new ExportNestResult(
				viewModel.NestSelection, 
				viewModel.NestGap, 
				viewModel.SaveToSeparateFiles,
				viewModel.AddMaterialNameToFileName,
				viewModel.Nests.Where(n => n.Export).Select(n => n.Nest).ToList() );
			return closed;
		}
	}
}
