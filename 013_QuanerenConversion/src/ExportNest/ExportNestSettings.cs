/*
 * Stored options for nest export. Each option has a static default and an AtomicElement that pairs
 * a key with a version-1 XML constant, a reader that parses the stored value and
 * AtomicBuilder.BuildAsIs. Each backing field starts at its default, so a new instance holds every
 * default until values are loaded or set. Each property setter goes through the base class Set
 * with an expression naming the property, so bound views receive change notification.
 * ExportNestDialog.ShowDialog reads these values and writes them back after its window closes.
 */
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.ExportNest
{
	public class ExportNestSettings: SettingsBase
	{
		public static readonly bool                  SaveToSeparateFilesDefault = false;
		/// <summary>
		/// The element key matches the name of the private backing field declared below. The same
		/// pattern holds for each element in this class.
		/// </summary>
		public static readonly AtomicElement<bool>   SaveToSeparateFilesElement = new AtomicElement<bool>("_saveToSeparateFiles", SaveToSeparateFilesDefault,
			new AtomicVersion<bool>(1, ExportNestSettingsXml.Constants.V0001.SaveToSeparateFiles, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		public static readonly bool                  AddMaterialNameToFileNameDefault = false;
		public static readonly AtomicElement<bool>   AddMaterialNameToFileNameElement = new AtomicElement<bool>("_addMaterialNameToFileName", AddMaterialNameToFileNameDefault,
			new AtomicVersion<bool>(1, ExportNestSettingsXml.Constants.V0001.AddMaterialNameToFileName, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		public static readonly NestSelection                     NestSelectionDefault = NestSelection.CurrentNest;
		/// <summary>
		/// NestSelection is stored as an enum, so it is parsed with ReadAsEnum rather than a
		/// primitive reader.
		/// </summary>
		public static readonly AtomicElement<NestSelection>      NestSelectionElement = new AtomicElement<NestSelection>("_nestSelection", NestSelectionDefault,
			new AtomicVersion<NestSelection>(1, ExportNestSettingsXml.Constants.V0001.NestSelection, AtomicReader.ReadAsEnum<NestSelection>, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// The gap defaults to 1.0.
		/// </summary>
		public static readonly double                NestGapDefault = 1.0;
		public static readonly AtomicElement<double> NestGapElement = new AtomicElement<double>("_nestGap", NestGapDefault,
			new AtomicVersion<double>(1, ExportNestSettingsXml.Constants.V0001.NestGap, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Defaults to index 0.
		/// </summary>
		public static readonly int                   ExportNestFileIndexDefault = 0;
		public static readonly AtomicElement<int>    ExportNestFileIndexElement = new AtomicElement<int>("_exportNestFileIndex", ExportNestFileIndexDefault,
			new AtomicVersion<int>(1, ExportNestSettingsXml.Constants.V0001.ExportNestFileIndex, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Defaults to true, so the options window appears until the user clears AlwaysShowDialog,
		/// which ShowDialog copies into this setting.
		/// </summary>
		public static readonly bool                  ShowExportOptionsDialogDefault = true;
		public static readonly AtomicElement<bool>   ShowExportOptionsDialogElement = new AtomicElement<bool>("_showExportOptionsDialog", ShowExportOptionsDialogDefault,
			new AtomicVersion<bool>(1, ExportNestSettingsXml.Constants.V0001.ShowExportOptionsDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Initialised from the static defaults, so a value that is never loaded keeps its default.
		/// </summary>
		private bool                          _saveToSeparateFiles = SaveToSeparateFilesDefault;
		private bool                          _addMaterialNameToFileName = AddMaterialNameToFileNameDefault;
		private NestSelection                 _nestSelection = NestSelectionDefault;
		private double                        _nestGap = NestGapDefault;
		private int                           _exportNestFileIndex = ExportNestFileIndexDefault;
		private bool                          _showExportOptionsDialog = ShowExportOptionsDialogDefault;

		public ExportNestSettings()
		{
		}

		public bool SaveToSeparateFiles
		{
			get => _saveToSeparateFiles;
			set => Set(() => SaveToSeparateFiles, ref _saveToSeparateFiles, value);
		}
		public bool AddMaterialNameToFileName
		{
			get => _addMaterialNameToFileName;
			set => Set(() => AddMaterialNameToFileName, ref _addMaterialNameToFileName, value);
		}
		public NestSelection NestSelection
		{
			get => _nestSelection;
			set => Set(() => NestSelection, ref _nestSelection, value);
		}
		public double NestGap
		{
			get => _nestGap;
			set => Set(() => NestGap, ref _nestGap, value);
		}
		public int ExportNestFileIndex
		{
			get => _exportNestFileIndex;
			set => Set(() => ExportNestFileIndex, ref _exportNestFileIndex, value);
		}
		public bool ShowExportOptionsDialog
		{
			get => _showExportOptionsDialog;
			set => Set(() => ShowExportOptionsDialog, ref _showExportOptionsDialog, value);
		}
	}
}
