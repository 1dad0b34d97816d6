/*
 * Holds the DXF export settings: inline notch cutting, lectraFormat and whether the options dialog
 * is shown. Each setting has a default, a backing field that starts at that default, and an
 * AtomicElement describing how version 1 of the settings XML reads and writes it. The XML builder
 * and reader in this namespace both work with version 1.
 */
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Conversion.ExportNest;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Conversion.Properties;

namespace Quaneren.Conversion.Dxf.Dxf
{
    [Obfuscation(Exclude = true)]
    public class DxfExportOptions : SettingsBase, IExportNestFileSettings, ISettingsSource
    {
        /// <summary>
        /// Each default is given both to its backing field and to its AtomicElement descriptor, so
        /// the two start from the same value.
        /// </summary>
        public static readonly bool   CutNotchesInlineDefault            = false;
        public static readonly bool   LectraFormatDefault                = false;
        public static readonly bool   ShowExportOptionsDialogDefault     = true;


        /// <summary>
        /// The first argument equals the backing field's name; each descriptor has a single
        /// version-1 entry with a boolean reader and an as-is builder.
        /// </summary>
        public static readonly AtomicElement<bool>   CutNotchesInlineElement            = new AtomicElement<bool>(  "_cutNotchesInline",           CutNotchesInlineDefault,            new AtomicVersion<bool>(1, DxfExportOptionsXmlConstants.V0001.CutNotchesInline,            AtomicReader.ReadAsBoolean,         AtomicBuilder.BuildAsIs<bool>));
        public static readonly AtomicElement<bool>   LectraFormatElement                = new AtomicElement<bool>(  "_lectraFormat",               LectraFormatDefault,                new AtomicVersion<bool>(1, DxfExportOptionsXmlConstants.V0001.LectraFormat,                AtomicReader.ReadAsBoolean,         AtomicBuilder.BuildAsIs<bool>));
        public static readonly AtomicElement<bool>   ShowExportOptionsDialogElement     = new AtomicElement<bool>(  "_showExportOptionsDialog",    ShowExportOptionsDialogDefault,     new AtomicVersion<bool>(1, DxfExportOptionsXmlConstants.V0001.ShowExportOptionsDialog,     AtomicReader.ReadAsBoolean,         AtomicBuilder.BuildAsIs<bool>));


        private bool _cutNotchesInline = CutNotchesInlineDefault;
        private bool _lectraFormat = LectraFormatDefault;
        private bool _showExportOptionsDialog = ShowExportOptionsDialogDefault;


        public  string ExportTitle => Resources.DXFExportOptions;
        public  bool ShowSettings => true;


        public bool CutNotchesInline
        {
            get => _cutNotchesInline;
            set => Set(() => CutNotchesInline, ref _cutNotchesInline, value);
        }

        public bool LectraFormat
        {
            get => _lectraFormat;
            set => Set(() => LectraFormat, ref _lectraFormat, value);
        }
        public bool ShowExportOptionsDialog
        {
            get => _showExportOptionsDialog;
            set => Set(() => ShowExportOptionsDialog, ref _showExportOptionsDialog, value);
        }

    }
}
