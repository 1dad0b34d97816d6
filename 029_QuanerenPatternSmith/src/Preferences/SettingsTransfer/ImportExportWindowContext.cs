using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Unity;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
	/// <summary>
	/// Base view model for the settings import and export windows. Holds one checkbox flag per
	/// settings group and one FilePathContainer per settings file. GenerateContainers turns the
	/// checked groups into the list of files to copy.
	/// </summary>
	public abstract class ImportExportWindowContext : ObservableObject
	{
		/// <summary>
		///     File dialog filter for settings files.
		/// </summary>
		protected static readonly string Filter;

		/// <summary>
		///     Extension of all setting files for <see cref="PatternSmith"/> <see cref="PatternSmithSettings"/>
		/// </summary>
		protected const string PatternSmithSettingsExtension = ".pssettings";

		private static readonly string PSName;

		private static readonly string PSSettingsPath;

		/// <summary>
		///     Defines the path of the backup directory.
		/// </summary>
		protected static readonly string BackUpDirPath;

		/// <summary>
		/// This name is shared by MlUserSettingsFileName and MlsUserSettingsFileName, and several
		/// layouts share Docking.layout. The archive entries stay distinct only because each entry
		/// name is combined with a different folder in the static constructor.
		/// </summary>
		private const string PSUserSettingsFileName = "user.settings";

		/// <summary>
		///     Defines all <see cref="PatternSmithSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PSUserSettings;

		private const string SeamAllowanceFileName = "SeamAllowance.presets";

		/// <summary>
		///     Defines all <see cref="PatternSmithSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer SeamAllowance;

		private const string CallabexDeviceFileName = "CallabexDevice.xml";

		/// <summary>
		///     Defines all <see cref="VisionSystemSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer CallabexDevice;

		private const string PdfLayerFileName = "pdf_layer_map.xml";

		/// <summary>
		///     Defines all <see cref="PatternSmithSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PdfLayer;

		private const string PlottingOptionsFileName = "plottingoptions.xml";

		/// <summary>
		///     Defines all <see cref="PlottingSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PlottingOptions;

		private const string SortingOptionsFileName = "sortingoptions.xml";

		/// <summary>
		///     Defines all <see cref="PlottingSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer SortingOptions;

		private const string PriorityListFileName = "prioritylist.xml";

		/// <summary>
		///     Defines all <see cref="Tools"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PriorityList;

		private const string AutoReplaceFileName = "AutoReplace.xml";

		/// <summary>
		///     Defines all <see cref="PatternSmithSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer AutoReplace;

		private const string MlUserSettingsFileName = "user.settings";

		/// <summary>
		///     Defines all <see cref="MaterialLibrarySettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer MlUserSettings;

		private const string MlsUserSettingsFileName = "user.settings";

		/// <summary>
		///     Defines all <see cref="MaterialLibraryServerSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer MlsUserSettings;

		private const string PlottersListFileName = "Devices.xml";

		/// <summary>
		///     Defines all <see cref="Plotters"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PlottersList;

		private const string ToolsFileName = "tools.xml";

		/// <summary>
		///     Defines all <see cref="Tools"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer ToolsXml;

		private const string MainWindowLayoutFileName = "Docking.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer MainWindowLayout;

		private const string RevolverLayoutFileName = "Docking.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer RevolverLayout;

		private const string SlicerLayoutFileName = "Docking.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer SlicerLayout;

		private const string TemplatesLayoutFileName = "Docking.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer TemplatesLayout;

		private const string PatternEditorLayoutFileName = "PatternEditor.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer PatternEditorLayout;

		private const string MlLayoutFileName = "Docking.layout";

		/// <summary>
		///     Defines all <see cref="DockingLayoutSettings"/> related files that will be exported
		/// </summary>
		protected static FilePathContainer MlLayout;

		/// <summary>
		/// Every group starts checked. The import context overwrites these fields in its
		/// constructor so that groups absent from the archive start unchecked.
		/// </summary>
		protected bool _patternSmithSettings = true;

		protected bool _materialLibrarySettings = true;

		protected bool _materialLibraryServerSettings = true;

		protected bool _plotters = true;

		protected bool _plottingSettings = true;

		/// <summary>
		/// Each FilePathContainer takes the entry name inside the archive, a bare file name, the
		/// live file path, and the backup path under BackUpDirPath. Every backup path copies the
		/// folder layout of its entry name so files with the same name cannot overwrite each other
		/// in the backup. For example, "PSName/user.settings" and the material library's
		/// "user.settings" back up to different subfolders.
		/// </summary>
		static ImportExportWindowContext()
		{
			Filter = Core.IO.FileUtilities.GetFileExtensionFilters(Core.IO.FileUtilities.AllFilesFilterPlacement.Last, false, new Dictionary<string, string[]>
								{
									{Quaneren.Presentation.Core.Properties.Resources.Settings, new [] { PatternSmithSettingsExtension }},
								});

			PSName = Composition.ApplicationContainer.ApplicationNameNoVersion;
			PSSettingsPath = Constants.QuanerenPatternSmithDataPath;
			// Backups go to the "Temp" folder under the data folder. Import deletes this whole
			// folder before and after use, so nothing else should be kept there.
			BackUpDirPath = System.IO.Path.Combine(PSSettingsPath, "Temp");

			PSUserSettings = new FilePathContainer(System.IO.Path.Combine(PSName, PSUserSettingsFileName), PSUserSettingsFileName, AppSettings.DefaultFileLocation, System.IO.Path.Combine(BackUpDirPath, PSName, PSUserSettingsFileName));
			SeamAllowance = new FilePathContainer(System.IO.Path.Combine(PSName, SeamAllowanceFileName), SeamAllowanceFileName, Composition.ApplicationContainer.SeamAllowancePresetsFile, System.IO.Path.Combine(BackUpDirPath, PSName, SeamAllowanceFileName));
			CallabexDevice = new FilePathContainer(System.IO.Path.Combine(PSName, CallabexDeviceFileName), CallabexDeviceFileName, System.IO.Path.Combine(PSSettingsPath, CallabexDeviceFileName), System.IO.Path.Combine(BackUpDirPath, PSName, CallabexDeviceFileName));
			PdfLayer = new FilePathContainer(System.IO.Path.Combine(PSName, PdfLayerFileName), PdfLayerFileName, System.IO.Path.Combine(PSSettingsPath, PdfLayerFileName), System.IO.Path.Combine(BackUpDirPath, PSName, PdfLayerFileName));
			PlottingOptions = new FilePathContainer(System.IO.Path.Combine(PSName, PlottingOptionsFileName), PlottingOptionsFileName, System.IO.Path.Combine(PSSettingsPath, PlottingOptionsFileName), System.IO.Path.Combine(BackUpDirPath, PSName, PlottingOptionsFileName));
			SortingOptions = new FilePathContainer(System.IO.Path.Combine(PSName, SortingOptionsFileName), SortingOptionsFileName, System.IO.Path.Combine(PSSettingsPath, SortingOptionsFileName), System.IO.Path.Combine(BackUpDirPath, PSName, SortingOptionsFileName));
			PriorityList = new FilePathContainer(System.IO.Path.Combine(PSName, PriorityListFileName), PriorityListFileName, System.IO.Path.Combine(PSSettingsPath, PriorityListFileName), System.IO.Path.Combine(BackUpDirPath, PSName, PriorityListFileName));
			// AutoReplace has no application folder prefix, unlike the other entries. Its archive
			// entry and its backup file both sit at the top level.
			AutoReplace = new FilePathContainer(AutoReplaceFileName, AutoReplaceFileName, AutomaticReplacementConfigurationsSettings.FilePath, System.IO.Path.Combine(BackUpDirPath, AutoReplaceFileName));

			MlUserSettings = new FilePathContainer(System.IO.Path.Combine(MaterialLibrary.Editor.Composition.ApplicationContainer.ApplicationNameNoVersion,MlUserSettingsFileName), MlUserSettingsFileName, MaterialLibrary.Editor.AppSettings.DefaultFileLocation, System.IO.Path.Combine(BackUpDirPath, MaterialLibrary.Editor.Composition.ApplicationContainer.ApplicationNameNoVersion, MlUserSettingsFileName));
			MlsUserSettings = new FilePathContainer(System.IO.Path.Combine(MaterialLibrary.Server.Composition.ApplicationContainer.ApplicationNameNoVersion, MlsUserSettingsFileName), MlsUserSettingsFileName, MaterialLibrary.Server.AppSettings.DefaultFileLocation, System.IO.Path.Combine(BackUpDirPath, MaterialLibrary.Server.Composition.ApplicationContainer.ApplicationNameNoVersion, MlsUserSettingsFileName));
			PlottersList = new FilePathContainer(System.IO.Path.Combine(@"Plotting", PlottersListFileName), PlottersListFileName, Quaneren.Plotting.Constants.DevicePoolPath, System.IO.Path.Combine(BackUpDirPath, @"Plotting", PlottersListFileName));
			// The empty string passed to QuanerenPlottingModuleDataPath is the argument this call
			// needs to return the module's base data folder, where tools.xml is placed.
			ToolsXml = new FilePathContainer(System.IO.Path.Combine(@"Plotting", ToolsFileName), ToolsFileName, System.IO.Path.Combine(Quaneren.Plotting.Constants.QuanerenPlottingModuleDataPath("") , ToolsFileName), System.IO.Path.Combine(BackUpDirPath, @"Plotting", ToolsFileName));

			MainWindowLayout = new FilePathContainer(System.IO.Path.Combine(PSName, MainWindowLayoutFileName), MainWindowLayoutFileName, Composition.ApplicationContainer.MainWindowDockingLayoutFile, System.IO.Path.Combine(BackUpDirPath, PSName, MainWindowLayoutFileName));
			RevolverLayout = new FilePathContainer(System.IO.Path.Combine(PSName, Plugin.Revolver.Composition.ApplicationContainer.PlugInDataFolder, RevolverLayoutFileName), RevolverLayoutFileName, Plugin.Revolver.Composition.ApplicationContainer.DockingFile, System.IO.Path.Combine(BackUpDirPath, PSName, Plugin.Revolver.Composition.ApplicationContainer.PlugInDataFolder, RevolverLayoutFileName));
			SlicerLayout = new FilePathContainer(System.IO.Path.Combine(PSName, Plugin.Slicer.Composition.ApplicationContainer.PlugInDataFolder, SlicerLayoutFileName), SlicerLayoutFileName, System.IO.Path.Combine(Plugin.Slicer.Composition.ApplicationContainer.PlugInDataPath, SlicerLayoutFileName), System.IO.Path.Combine(BackUpDirPath, PSName, Plugin.Slicer.Composition.ApplicationContainer.PlugInDataFolder, SlicerLayoutFileName));
			TemplatesLayout = new FilePathContainer(System.IO.Path.Combine(PSName, Plugin.Templates.UI.Composition.ApplicationContainer.PlugInDataFolder, TemplatesLayoutFileName), TemplatesLayoutFileName, System.IO.Path.Combine(Plugin.Templates.UI.Composition.ApplicationContainer.PlugInDataPath, TemplatesLayoutFileName), System.IO.Path.Combine(BackUpDirPath, PSName, Plugin.Templates.UI.Composition.ApplicationContainer.PlugInDataFolder, TemplatesLayoutFileName));
			PatternEditorLayout = new FilePathContainer(System.IO.Path.Combine(PSName, PatternEditorLayoutFileName), PatternEditorLayoutFileName, Composition.ApplicationContainer.PatternEditorDockingLayoutFile, System.IO.Path.Combine(BackUpDirPath, PSName, PatternEditorLayoutFileName));
			MlLayout = new FilePathContainer(System.IO.Path.Combine(MaterialLibrary.Editor.Composition.ApplicationContainer.ApplicationNameNoVersion, MlLayoutFileName), MlLayoutFileName, MaterialLibrary.Editor.Composition.ApplicationContainer.DockingFile, System.IO.Path.Combine(BackUpDirPath, MaterialLibrary.Editor.Composition.ApplicationContainer.ApplicationNameNoVersion, MlLayoutFileName));
		}

		/// <summary>
		///     Indicates whether and which setting options are checked (true/false = checked, null = some
		///     are, some are not)
		/// </summary>
		public bool? Preferences
		{
			// Returns false when every group is unchecked. Returns true when every group the user
			// can check is checked; groups that cannot be checked are ignored in this test. Any
			// other mix returns null, which shows the tri-state header as partially checked.
			get
			{
				if (PatternSmithSettings == false && MaterialLibrarySettings == false && MaterialLibraryServerSettings == false && Plotters == false && PlottingSettings == false && Tools == false && DockingLayoutSettings == false && VisionSystemSettings == false)
					return false;
				if ((PatternSmithSettings == PatternSmithSettingsCheckable || !PatternSmithSettingsCheckable)
						&& (MaterialLibrarySettings == MaterialLibrarySettingsCheckable || !MaterialLibrarySettingsCheckable)
						&& (MaterialLibraryServerSettings == MaterialLibraryServerSettingsCheckable || !MaterialLibraryServerSettingsCheckable)
						&& (Plotters == PlottersCheckable || !PlottersCheckable)
						&& (PlottingSettings == PlottingSettingsCheckable || !PlottingSettingsCheckable)
						&& (Tools == ToolsCheckable || !ToolsCheckable)
						&& (DockingLayoutSettings == DockingLayoutSettingsCheckable || !DockingLayoutSettingsCheckable)
						&& (VisionSystemSettings == VisionSystemSettingsCheckable || !VisionSystemSettingsCheckable)) return true;
				return null;
			}
			// The incoming value is ignored; the setter toggles based on the current state. If
			// everything is checked, all groups are cleared. From the unchecked or mixed state,
			// each group is set to its Checkable value, so groups missing from the archive stay
			// unchecked.
			set
			{
				if (Preferences == true)
				{
					PatternSmithSettings = false;
					MaterialLibrarySettings = false;
					MaterialLibraryServerSettings = false;
					Plotters = false;
					PlottingSettings = false;
					Tools = false;
					DockingLayoutSettings = false;
					VisionSystemSettings = false;
					return;
				}

				PatternSmithSettings = PatternSmithSettingsCheckable;
				MaterialLibrarySettings = MaterialLibrarySettingsCheckable;
				MaterialLibraryServerSettings = MaterialLibraryServerSettingsCheckable;
				Plotters = PlottersCheckable;
				PlottingSettings = PlottingSettingsCheckable;
				Tools = ToolsCheckable;
				DockingLayoutSettings = DockingLayoutSettingsCheckable;
				VisionSystemSettings = VisionSystemSettingsCheckable;
			}
		}
		/// <summary>
		///     <see cref="PatternSmithSettings"/> should be checked or not
		/// </summary>
		public bool PatternSmithSettings
		{
			get => _patternSmithSettings;
			set 
			{ 
				// Every group setter also raises change notifications for Preferences and
				// OkButtonEnabled, because both are computed from all the flags.
				Set(() => PatternSmithSettings, ref _patternSmithSettings, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="MaterialLibrarySettings"/> should be checked or not
		/// </summary>
		public bool MaterialLibrarySettings
		{
			get => _materialLibrarySettings;
			set
			{
				Set(() => MaterialLibrarySettings, ref _materialLibrarySettings, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="MaterialLibraryServerSettings"/> should be checked or not
		/// </summary>
		public bool MaterialLibraryServerSettings
		{
			get => _materialLibraryServerSettings;
			set
			{
				Set(() => MaterialLibraryServerSettings, ref _materialLibraryServerSettings, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="Plotters"/> should be checked or not
		/// </summary>
		public bool Plotters
		{
			get => _plotters;
			set
			{
				Set(() => Plotters, ref _plotters, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="PlottingSettings"/> should be checked or not
		/// </summary>
		public bool PlottingSettings
		{
			get => _plottingSettings;
			set
			{
				Set(() => PlottingSettings, ref _plottingSettings, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="Tools"/> should be checked or not
		/// </summary>
		public bool Tools
		{
			get => _tools;
			set
			{
				Set(() => Tools, ref _tools, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="DockingLayoutSettings"/> should be checked or not
		/// </summary>
		public bool DockingLayoutSettings
		{
			get => _dockingLayoutSettings;
			set
			{
				Set(() => DockingLayoutSettings, ref _dockingLayoutSettings, value);
				RaiseProperties();
			}
		}

		/// <summary>
		///     <see cref="VisionSystemSettings"/> should be checked or not
		/// </summary>
		public bool VisionSystemSettings
		{
			get => _visionSystemSettings;
			set
			{
				Set(() => VisionSystemSettings, ref _visionSystemSettings, value);
				RaiseProperties();
			}
		}

		protected bool _dockingLayoutSettings = true;

		protected bool _tools = true;

		protected bool _visionSystemSettings = true;

		/// <summary>
		/// Setting all groups through the Preferences setter raises these notifications once per
		/// group, which is eight times.
		/// </summary>
		private void RaiseProperties()
		{
			RaisePropertyChanged(() => Preferences);
			RaisePropertyChanged(() => OkButtonEnabled);
		}

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool PreferencesCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool LayoutsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool PatternSmithSettingsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool MaterialLibrarySettingsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool MaterialLibraryServerSettingsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool PlottersCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool PlottingSettingsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool ToolsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool DockingLayoutSettingsCheckable => true;

		/// <summary>
		///    Defines if the settings should be checkable by the user.
		/// </summary>
		public virtual bool VisionSystemSettingsCheckable => true;

		/// <summary>
		///     Indicates whether the OK button should be enabled or not, i.e. at least one item is checked
		/// </summary>
		public bool OkButtonEnabled => PatternSmithSettings || MaterialLibrarySettings || MaterialLibraryServerSettings || Plotters || PlottingSettings || Tools || DockingLayoutSettings || VisionSystemSettings;

		/// <summary>
		///     Generates a list of <see cref="FilePathContainer"/> based on the properties on this <see cref="ImportExportWindowContext"/>
		/// </summary>
		public List<FilePathContainer> GenerateContainers()
		{
			// The order of the files here is the order in which import copies and overwrites them.
			var containers = new List<FilePathContainer>();

			if (PatternSmithSettings)
			{
				containers.Add(PSUserSettings);
				containers.Add(SeamAllowance);
				containers.Add(PdfLayer);
				containers.Add(AutoReplace);
			}

			if (MaterialLibrarySettings)
				containers.Add(MlUserSettings);

			if (MaterialLibraryServerSettings)
				containers.Add(MlsUserSettings);

			if (Tools)
			{
				containers.Add(ToolsXml);
				containers.Add(PriorityList);
			}

			if (Plotters)
			{

				containers.Add(PlottersList);

			}

			if (PlottingSettings)
			{
				containers.Add(PlottingOptions);
				containers.Add(SortingOptions);
			}

			if (VisionSystemSettings)
				containers.Add(CallabexDevice);

			// Layouts include the material library editor's docking file. Import uses this group
			// to decide whether to reload the material library editor.
			if (DockingLayoutSettings)
			{
				containers.Add(RevolverLayout);
				containers.Add(SlicerLayout);
				containers.Add(TemplatesLayout);

				containers.Add(MainWindowLayout);
				containers.Add(PatternEditorLayout);
				containers.Add(MlLayout);
			}

			return containers;
		}
	}
}
