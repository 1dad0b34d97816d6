/*
 * Holds the user-adjustable settings for command file export and the rules for persisting them.
 * Each setting has a static default, a backing field, and an AtomicElement that ties the field's
 * name to that default and to a version-1 XML entry with its reader and builder functions. Setters
 * go through the base class Set. The text height setters also raise a change for
 * CanSetDefaultTextHeight, because that property is computed from their fields. CmdExport reads
 * CmdVersion to choose the written version number and CutNotchesInline to control notch handling.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Quaneren.Conversion.ExportNest;
using Quaneren.Conversion.Properties;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Cmd
{
    [Obfuscation(Exclude = true)]
    public class CmdExportOptions : SettingsBase, IExportNestFileSettings, ISettingsSource
    {
        /// <summary>
        /// With this default, CmdExport writes version 3 in the file prolog.
        /// </summary>
        public static readonly CmdFileVersion CmdVersionDefault = CmdFileVersion.Version3;
        /// <summary>
        /// The element names the backing field through nameof, so renaming the field changes the
        /// persisted mapping. The enum is read through ReadAsEnum.
        /// </summary>
        public static readonly AtomicElement<CmdFileVersion> CmdVersionElement = new AtomicElement<CmdFileVersion>(nameof(_cmdVersion),
            CmdVersionDefault,
            new AtomicVersion<CmdFileVersion>(1, CmdOptionsXmlConstants.V0001.CmdVersion, AtomicReader.ReadAsEnum<CmdFileVersion>, AtomicBuilder.BuildAsIs<CmdFileVersion>)
            );

        private CmdFileVersion _cmdVersion = CmdVersionDefault;
        public CmdFileVersion CmdVersion
        {
            get { return _cmdVersion; }
            set
            {
                Set(() => CmdVersion, ref _cmdVersion, value);
                // CanSetDefaultTextHeight depends on the version, so its change is raised together
                // with this one.
                RaisePropertyChanged(() => CanSetDefaultTextHeight);
            }
        }

        public static readonly double Version3TextHeightDefault = 1.0;
        /// <summary>
        /// Version 3 text height, persisted as a double with a default of 1.0.
        /// </summary>
        public static readonly AtomicElement<double> Version3TextHeightElement = new AtomicElement<double>(nameof(_version3TextHeight),
            Version3TextHeightDefault,
            new AtomicVersion<double>(1, CmdOptionsXmlConstants.V0001.Version3TextHeight, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>)
            );

        private double _version3TextHeight = Version3TextHeightDefault;
        public double Version3TextHeight
        {
            get { return _version3TextHeight; }
            set { Set(() => Version3TextHeight, ref _version3TextHeight, value); }
        }

        public static readonly bool UseDefaultVersion3TextHeightDefault = false;
        public static readonly AtomicElement<bool> UseDefaultVersion3TextHeightElement = new AtomicElement<bool>(nameof(_useDefaultVersion3TextHeight),
            UseDefaultVersion3TextHeightDefault,
            new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.UseDefaultVersion3TextHeight, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
            );

        private bool _useDefaultVersion3TextHeight = UseDefaultVersion3TextHeightDefault;
        public bool UseDefaultVersion3TextHeight
        {
            get { return _useDefaultVersion3TextHeight; }
            set
            {
                Set(() => UseDefaultVersion3TextHeight, ref _useDefaultVersion3TextHeight, value);
                // This flag is the other input to CanSetDefaultTextHeight, so that property's
                // change is raised here as well.
                RaisePropertyChanged(() => CanSetDefaultTextHeight);
            }
        }

        /// <summary>
        /// True only for Version3 with the use-default flag set. For example, Version4 with the
        /// flag set gives false.
        /// </summary>
        public bool CanSetDefaultTextHeight => _cmdVersion == CmdFileVersion.Version3 && _useDefaultVersion3TextHeight;

        public static readonly bool ExportPolyAsSegaDefault = false;
        /// <summary>
        /// Persisted boolean with a default of false.
        /// </summary>
        public static readonly AtomicElement<bool> ExportPolyAsSegaElement = new AtomicElement<bool>(nameof(_exportPolyAsSega),
            ExportPolyAsSegaDefault,
            new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.ExportPolyAsSega, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
            );

        private bool _exportPolyAsSega = ExportPolyAsSegaDefault;
        public bool ExportPolyAsSega
        {
            get { return _exportPolyAsSega; }
            set { Set(() => ExportPolyAsSega, ref _exportPolyAsSega, value); }
        }

        /// <summary>
        /// When false, which is the default, CmdExport writes each origin notch only once per
        /// pattern. When true, it writes every notch primitive.
        /// </summary>
        public static readonly bool CutNotchesInlineDefault = false;
        public static readonly AtomicElement<bool> CutNotchesInlineElement = new AtomicElement<bool>(nameof(_cutNotchesInline),
            CutNotchesInlineDefault,
            new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.CutNotchesInline, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
            );

        private bool _cutNotchesInline = CutNotchesInlineDefault;
        public bool CutNotchesInline
        {
            get { return _cutNotchesInline; }
            set { Set(() => CutNotchesInline, ref _cutNotchesInline, value); }
        }

        public static readonly bool ShowExportOptionsDialogDefault = true;
        /// <summary>
        /// Unlike the other flags, this one defaults to true.
        /// </summary>
        public static readonly AtomicElement<bool> ShowExportOptionsDialogElement = new AtomicElement<bool>(nameof(_showExportOptionsDialog),
            ShowExportOptionsDialogDefault,
            new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.ShowExportOptionsDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
            );

        private bool _showExportOptionsDialog = ShowExportOptionsDialogDefault;
        public bool ShowExportOptionsDialog
        {
            get { return _showExportOptionsDialog; }
            set { Set(() => ShowExportOptionsDialog, ref _showExportOptionsDialog, value); }
        }

        /// <summary>
        /// Constant true. It is not persisted.
        /// </summary>
        public bool ShowSettings => true;

        /// <summary>
        /// Title text comes from the localized resources.
        /// </summary>
        public string ExportTitle => Resources.EastmanCMDExportOptions;
    }
}
