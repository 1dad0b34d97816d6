/*
 * Holds the settings objects of the editors, plotting, printed graphics, file import and export
 * and the plug-ins, and lets AppSettings hand them to editors through IPresentationSettingsSource.
 * The constructor's AssignSettingsSources call reaches AssignPresentationSettingsSources, which
 * gives many of these children this instance as their SettingsSource. Each child sits in a backing
 * field that starts as a new default object; its getter rebuilds a default when the field is null,
 * and its setter stores through Set. A static AtomicElement per child ties the backing field, by
 * name, to a default factory and to one version 1 entry with an XML name, a reader and a builder.
 */
using System.Xml.Linq;
using Plugin.HideShot.Settings;
using Plugin.Revolver.Settings;
using Plugin.Slicer.Settings;
using Plugin.Templates.UI.Settings;
using System.Collections.Generic;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Dxf;
using Quaneren.Conversion.Pdf;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Conversion.ExportNest;
using Quaneren.Conversion.Gbr;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern;
using Quaneren.PrintedGraphics.Settings;
using Unity;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// The settings of the editors, of plotting and printed graphics, of export and of the plug-ins;
    /// with these AppSettings is the presentation settings source of every editor.
    /// </summary>
    public partial class AppSettings : IPresentationSettingsSource, IPresentationUnitSettings, IUnitSettings
    {
        /// <summary>
        /// Points the listed children back at this AppSettings. It runs from AssignSettingsSources,
        /// which the constructor and CopyFrom call, so it reaches the child objects held at that
        /// moment; a child assigned later through its property setter is not re-pointed by this
        /// method. Each line goes through the property getter, so a null field is first replaced by
        /// a default object and is never dereferenced.
        /// </summary>
        partial void AssignPresentationSettingsSources()
        {
            ProjectSettings.SettingsSource = this;
            PatternEditorSettings.SettingsSource = this;
            PrintedGraphicsSettings.SettingsSource = this;
            // VisionSystemSettings, PermissionSettings and DebugSettings are declared with the
            // general settings of AppSettings but get their source here as well.
            VisionSystemSettings.SettingsSource = this;
            PermissionSettings.SettingsSource = this;
            DebugSettings.SettingsSource = this;
            ExportNestSettings.SettingsSource = this;
            CmdExportOptions.SettingsSource = this;
            DxfExportOptions.SettingsSource = this;
            GerberOptions.SettingsSource = this;
            // The plug-in settings of HideShot and Revolver are given this instance too, so they
            // read units and tools from the same place as the editors.
            HideShotSettings.SettingsSource = this;
            RevolverSettings.SettingsSource = this;
        }

        #region IPresentationSettingsSource

        /// <summary>
        /// The tool library, read from its source on every access.
        /// </summary>
        public ToolCollection ToolCollection => ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection();

        /// <summary>
        /// These explicit members hand out the concrete settings objects under the interface types
        /// editors ask for; each goes through the property getter, so it yields a default object
        /// rather than null when the field was cleared.
        /// </summary>
        IProjectSettingsSource IPresentationSettingsSource.ProjectSettings => ProjectSettings;

        IEditorSettings IPresentationSettingsSource.PatternEditorSettings => PatternEditorSettings;

        IPlottingSettings IPresentationSettingsSource.PlottingSettings => PlottingSettings;

        IPrintedGraphicsSettings IPresentationSettingsSource.PrintedGraphicsSettings => PrintedGraphicsSettings;

        #endregion

        #region Child Settings

        /// <summary>
        /// Every child below has the same shape: the field starts with a default object, the getter
        /// replaces a null with a fresh default (a null can arrive through the setter), and the
        /// setter stores through Set.
        /// </summary>
        private ProjectSettings _projectSettings = new ProjectSettings();

        public ProjectSettings ProjectSettings
        {
            get => _projectSettings ?? (_projectSettings = new ProjectSettings());
            // Assigning a new object here does not call AssignPresentationSettingsSources, so its
            // SettingsSource stays whatever the caller left it.
            set => Set(() => ProjectSettings, ref _projectSettings, value);
        }

        private PatternEditorSettings _patternEditorSettings = new PatternEditorSettings();

        public PatternEditorSettings PatternEditorSettings
        {
            get => _patternEditorSettings ?? (_patternEditorSettings = new PatternEditorSettings());
            set => Set(() => PatternEditorSettings, ref _patternEditorSettings, value);
        }

        private PlottingSettings _plottingSettings = new PlottingSettings();

        public PlottingSettings PlottingSettings
        {
            get => _plottingSettings ?? (_plottingSettings = new PlottingSettings());
            set => Set(() => PlottingSettings, ref _plottingSettings, value);
        }

        private PrintedGraphicsSettings _printedGraphicsSettings = new PrintedGraphicsSettings();

        public PrintedGraphicsSettings PrintedGraphicsSettings
        {
            get => _printedGraphicsSettings ?? (_printedGraphicsSettings = new PrintedGraphicsSettings());
            set => Set(() => PrintedGraphicsSettings, ref _printedGraphicsSettings, value);
        }

        private ExportNestSettings _exportNestSettings = new ExportNestSettings();

        public ExportNestSettings ExportNestSettings
        {
            get => _exportNestSettings ?? (_exportNestSettings = new ExportNestSettings());
            set => Set(() => ExportNestSettings, ref _exportNestSettings, value);
        }

        private CmdExportOptions _cmdExportOptions = new CmdExportOptions();

        public CmdExportOptions CmdExportOptions
        {
            get => _cmdExportOptions ?? (_cmdExportOptions = new CmdExportOptions());
            set => Set(() => CmdExportOptions, ref _cmdExportOptions, value);
        }

        private DxfExportOptions _dxfExportOptions = new DxfExportOptions();

        public DxfExportOptions DxfExportOptions
        {
            get => _dxfExportOptions ?? (_dxfExportOptions = new DxfExportOptions());
            set => Set(() => DxfExportOptions, ref _dxfExportOptions, value);
        }

        private DxfLoadOptions _dxfLoadOptions = new DxfLoadOptions();

        public DxfLoadOptions DxfLoadOptions
        {
            get => _dxfLoadOptions ?? (_dxfLoadOptions = new DxfLoadOptions());
            set => Set(() => DxfLoadOptions, ref _dxfLoadOptions, value);
        }

        /// <summary>
        /// Unlike the other children this is a plain list; the getter's fallback gives an empty
        /// list, so callers can add to it without a null check.
        /// </summary>
        private List<DxfLayerToolReference> _dxfLayerToolReferences = new List<DxfLayerToolReference>();

        /// <summary>
        /// The tools assigned to custom DXF layer names in the DXF load options.
        /// </summary>
        public List<DxfLayerToolReference> DxfLayerToolReferences
        {
            get => _dxfLayerToolReferences ?? (_dxfLayerToolReferences = new List<DxfLayerToolReference>());
            set => Set(() => DxfLayerToolReferences, ref _dxfLayerToolReferences, value);
        }

        private CmdImportOptions _cmdImportOptions = new CmdImportOptions();

        public CmdImportOptions CmdImportOptions
        {
            get => _cmdImportOptions ?? (_cmdImportOptions = new CmdImportOptions());
            set => Set(() => CmdImportOptions, ref _cmdImportOptions, value);
        }

        private PdfImportOptions _pdfImportOptions = new PdfImportOptions();

        public PdfImportOptions PdfImportOptions
        {
            get => _pdfImportOptions ?? (_pdfImportOptions = new PdfImportOptions());
            set => Set(() => PdfImportOptions, ref _pdfImportOptions, value);
        }

        private GerberOptions _gerberOptions = new GerberOptions();

        public GerberOptions GerberOptions
        {
            get => _gerberOptions ?? (_gerberOptions = new GerberOptions());
            set => Set(() => GerberOptions, ref _gerberOptions, value);
        }

        private HideShotSettings _hideShotSettings = new HideShotSettings();

        public HideShotSettings HideShotSettings
        {
            get => _hideShotSettings ?? (_hideShotSettings = new HideShotSettings());
            set => Set(() => HideShotSettings, ref _hideShotSettings, value);
        }

        private TemplatesSettings _templatesSettings = new TemplatesSettings();

        public TemplatesSettings TemplatesSettings
        {
            get => _templatesSettings ?? (_templatesSettings = new TemplatesSettings());
            set => Set(() => TemplatesSettings, ref _templatesSettings, value);
        }

        private RevolverSettings _revolverSettings = new RevolverSettings();

        public RevolverSettings RevolverSettings
        {
            get => _revolverSettings ?? (_revolverSettings = new RevolverSettings());
            set => Set(() => RevolverSettings, ref _revolverSettings, value);
        }

        private SlicerSettings _slicerSettings = new SlicerSettings();

        public SlicerSettings SlicerSettings
        {
            get => _slicerSettings ?? (_slicerSettings = new SlicerSettings());
            set => Set(() => SlicerSettings, ref _slicerSettings, value);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Each element takes the backing field's name through nameof, so renaming the field keeps
        /// the string in step, then a factory for its default and one AtomicVersion numbered 1 with
        /// its XML name from AppSettingsXml.Constants.V0001, a reader and a builder. The default is
        /// a lambda, so each call builds a new object rather than reusing one instance stored in
        /// this static field.
        /// </summary>
        public static readonly AtomicElement<ProjectSettings> ProjectSettingsElement = new AtomicElement<ProjectSettings>(nameof(_projectSettings), () => new ProjectSettings(),
            new AtomicVersion<ProjectSettings>(1, AppSettingsXml.Constants.V0001.ProjectSettings, ProjectSettingsXml.ObjectBuilder.BuildObject, ProjectSettingsXml.ElementBuilder.BuildElement));

        public static readonly AtomicElement<PatternEditorSettings> PatternEditorSettingsElement = new AtomicElement<PatternEditorSettings>(nameof(_patternEditorSettings), () => new PatternEditorSettings(),
            new AtomicVersion<PatternEditorSettings>(1, AppSettingsXml.Constants.V0001.PatternEditorSettings, PatternEditorSettingsXml.ObjectBuilder.BuildObject, PatternEditorSettingsXml.ElementBuilder.BuildElement));

        /// <summary>
        /// PlottingSettings is read and written through AppSettingsXml's own BuildChild pair rather
        /// than a dedicated XML class, as TemplatesSettings is further down.
        /// </summary>
        public static readonly AtomicElement<PlottingSettings> PlottingSettingsElement = new AtomicElement<PlottingSettings>(nameof(_plottingSettings), () => new PlottingSettings(),
            new AtomicVersion<PlottingSettings>(1, AppSettingsXml.Constants.V0001.PlottingSettings, AppSettingsXml.Reader.BuildChild, AppSettingsXml.Builder.BuildChild));

        public static readonly AtomicElement<PrintedGraphicsSettings> PrintedGraphicsSettingsElement = new AtomicElement<PrintedGraphicsSettings>(nameof(_printedGraphicsSettings), () => new PrintedGraphicsSettings(),
            new AtomicVersion<PrintedGraphicsSettings>(1, AppSettingsXml.Constants.V0001.PrintedGraphicsSettings, PrintedGraphicsSettingsXml.Reader.BuildObject, PrintedGraphicsSettingsXml.Builder.BuildElement));

        public static readonly AtomicElement<ExportNestSettings> ExportNestSettingsElement = new AtomicElement<ExportNestSettings>(nameof(_exportNestSettings), () => new ExportNestSettings(),
            new AtomicVersion<ExportNestSettings>(1, AppSettingsXml.Constants.V0001.ExportNestSettings, ExportNestSettingsXml.Reader.BuildObject, ExportNestSettingsXml.Builder.BuildElement));

        public static readonly AtomicElement<CmdExportOptions> CmdExportOptionsElement = new AtomicElement<CmdExportOptions>(nameof(_cmdExportOptions), () => new CmdExportOptions(),
            new AtomicVersion<CmdExportOptions>(1, AppSettingsXml.Constants.V0001.CmdExportOptions, CmdExportOptionsXmlReader.BuildObject, CmdExportOptionsXmlBuilder.BuildElement));

        public static readonly AtomicElement<DxfExportOptions> DxfExportOptionsElement = new AtomicElement<DxfExportOptions>(nameof(_dxfExportOptions), () => new DxfExportOptions(),
            new AtomicVersion<DxfExportOptions>(1, AppSettingsXml.Constants.V0001.DxfExportOptions, DxfExportOptionsXmlReader.BuildObject, DxfExportOptionsXmlBuilder.BuildElement));

        public static readonly AtomicElement<DxfLoadOptions> DxfLoadOptionsElement = new AtomicElement<DxfLoadOptions>(nameof(_dxfLoadOptions), () => new DxfLoadOptions(),
            new AtomicVersion<DxfLoadOptions>(1, AppSettingsXml.Constants.V0001.DxfLoadOptions, DxfLoadOptionsXml.ObjectBuilder.BuildObject, DxfLoadOptionsXml.ElementBuilder.BuildElement));

        /// <summary>
        /// The tool references are stored as a list: BuildList reads the entries, BuildFromList
        /// writes them, and the default factory gives an empty list.
        /// </summary>
        public static readonly AtomicElement<List<DxfLayerToolReference>> DxfLayerToolReferencesElement = new AtomicElement<List<DxfLayerToolReference>>(nameof(_dxfLayerToolReferences), () => new List<DxfLayerToolReference>(),
            new AtomicVersion<List<DxfLayerToolReference>>(1, AppSettingsXml.Constants.V0001.DxfLayerToolReferences, DxfLayerToolReferenceXml.ObjectBuilder.BuildList, DxfLayerToolReferenceXml.ElementBuilder.BuildFromList));

        public static readonly AtomicElement<CmdImportOptions> CmdImportOptionsElement = new AtomicElement<CmdImportOptions>(nameof(_cmdImportOptions), () => new CmdImportOptions(),
            new AtomicVersion<CmdImportOptions>(1, AppSettingsXml.Constants.V0001.CmdImportOptions, CmdImportOptionsXmlReader.BuildObject, CmdImportOptionsXmlBuilder.BuildElement));

        public static readonly AtomicElement<PdfImportOptions> PdfImportOptionsElement = new AtomicElement<PdfImportOptions>(nameof(_pdfImportOptions), () => new PdfImportOptions(),
            new AtomicVersion<PdfImportOptions>(1, AppSettingsXml.Constants.V0001.PdfImportOptions, PdfImportOptionsXmlReader.BuildObject, PdfImportOptionsXmlBuilder.BuildElement));

        public static readonly AtomicElement<GerberOptions> GerberOptionsElement = new AtomicElement<GerberOptions>(nameof(_gerberOptions), () => new GerberOptions(),
            new AtomicVersion<GerberOptions>(1, AppSettingsXml.Constants.V0001.GerberOptions, GerberOptionsXmlReader.BuildObject, GerberOptionsXmlBuilder.BuildElement));

        public static readonly AtomicElement<HideShotSettings> HideShotSettingsElement = new AtomicElement<HideShotSettings>(nameof(_hideShotSettings), () => new HideShotSettings(),
            new AtomicVersion<HideShotSettings>(1, AppSettingsXml.Constants.V0001.HideShotSettings, HideShotSettingsXml.Reader.BuildObject, HideShotSettingsXml.Builder.BuildElement));

        /// <summary>
        /// Like PlottingSettings, TemplatesSettings goes through the BuildChild reader and builder
        /// of AppSettingsXml.
        /// </summary>
        public static readonly AtomicElement<TemplatesSettings> TemplatesSettingsElement = new AtomicElement<TemplatesSettings>(nameof(_templatesSettings), () => new TemplatesSettings(),
            new AtomicVersion<TemplatesSettings>(1, AppSettingsXml.Constants.V0001.TemplatesSettings, AppSettingsXml.Reader.BuildChild, AppSettingsXml.Builder.BuildChild));

        public static readonly AtomicElement<RevolverSettings> RevolverSettingsElement = new AtomicElement<RevolverSettings>(nameof(_revolverSettings), () => new RevolverSettings(),
            new AtomicVersion<RevolverSettings>(1, AppSettingsXml.Constants.V0001.RevolverSettings, RevolverSettingsXml.Reader.BuildObject, RevolverSettingsXml.Builder.BuildElement));

        /// <summary>
        /// A new child follows the same pattern as the ones above: a backing field with a default
        /// object, a null-safe property, an element here with its V0001 name and, when it has a
        /// SettingsSource, a line in AssignPresentationSettingsSources.
        /// </summary>
        public static readonly AtomicElement<SlicerSettings> SlicerSettingsElement = new AtomicElement<SlicerSettings>(nameof(_slicerSettings), () => new SlicerSettings(),
            new AtomicVersion<SlicerSettings>(1, AppSettingsXml.Constants.V0001.SlicerSettings, SlicerSettingsXml.Reader.BuildObject, SlicerSettingsXml.Builder.BuildElement));

        #endregion
    }
}
