/*
 * Holds help-page addresses as compile-time string constants, grouped into nested static classes
 * by application area so callers write WebHelpUrlConstants.Group.Name. Nothing is computed: every
 * value is a complete literal, so a BaseUrl field and the longer entries beside it share no code
 * and must be edited separately. Because the fields are const, the C# compiler copies each value
 * into every assembly that reads it, so a changed address reaches other assemblies only after they
 * are rebuilt. Many names share one address, and an address either names a whole page or names a
 * page plus a section query value.
 */
namespace Quaneren.Presentation.Core.Help
{
    /// <summary>
    /// Every class here is static and holds only constants, so nothing can be instantiated, no
    /// state is shared, reading a field has no side effects and no call order matters.
    /// </summary>
    public static class WebHelpUrlConstants
    {
        /// <summary>
        /// Fields are grouped by window: the first block all target the capture-window page and the
        /// second block the editor-window page, and within a block the entries differ only in their
        /// section value.
        /// </summary>
        public static class CadShot
        {
            /// <summary>
            /// Ends with a slash and names no section; the entries below repeat this prefix in full
            /// instead of appending to it, so moving the base path means editing each literal by
            /// hand. For example, RetakeImage is this base plus capture-window with section image,
            /// all typed out.
            /// </summary>
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/cadshot/";
            
            // CadShot Capture Window
            public const string RetakeImage = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=image";
            /// <summary>
            /// MarkPatterns, MarkHoles, MarkTable and ClearMarks hold the same string, so all four
            /// buttons open identical help; giving one its own section means changing only that
            /// literal, and the other three stay as they are.
            /// </summary>
            public const string MarkPatterns = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=mark";
            public const string MarkHoles = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=mark";
            public const string MarkTable = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=mark";
            public const string ClearMarks = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=mark";
            /// <summary>
            /// Seven names, from CircleBrush down to TableColor, share this one repair address, so
            /// every painting and colour control in the capture window opens the same help.
            /// </summary>
            public const string CircleBrush = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string SquareBrush = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string PaintLine = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string PaintFreehand = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string Erase = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string PickColor = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            public const string TableColor = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=repair";
            /// <summary>
            /// PerimeterOptions and OutputFileName share the capture-output section, while Next
            /// below is the only entry with the navigation section.
            /// </summary>
            public const string PerimeterOptions = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=capture-output";
            public const string OutputFileName = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=capture-output";
            public const string Next = "https://help.pattern-vendor.example/docs/cadshot/capture-window?section=navigation";
            
            // CadShot Editor Window
            public const string ZoomAll = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=editor-view";
            public const string Back = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=editor-window"; // Back to Capture
            /// <summary>
            /// ChangePointType, AddNotches and AddRemovePoints all resolve to the perimeter section
            /// of the editor-window page.
            /// </summary>
            public const string ChangePointType = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=perimeter";
            public const string AddNotches = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=perimeter";
            public const string AddRemovePoints = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=perimeter";
            public const string Finish = "https://help.pattern-vendor.example/docs/cadshot/editor-window?section=editor-navigation"; // Close and Continue
        }

        /// <summary>
        /// Holds only a base address and no per-control entries; its path sits one level below the
        /// same parent path as PatternSmith.BaseUrl.
        /// </summary>
        public static class MaterialLibraryEditor
        {
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/patternsmith-11/material-library/";
        }

        /// <summary>
        /// Like MaterialLibraryEditor it has just a base address, pointing at a sibling folder of
        /// that one under the same parent path.
        /// </summary>
        public static class MaterialLibraryServer
        {
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/patternsmith-11/material-library-server/";
        }

        /// <summary>
        /// Largest group, split into blocks by comments matching the windows and tabs it serves.
        /// Most entries extend the path in BaseUrl, but QuickStartGuide, the Integration block, the
        /// PrintShot block and PlotPrintShot point at other folders, so editing BaseUrl alone never
        /// moves them.
        /// </summary>
        public static class PatternSmith
        {
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/patternsmith-11/";
            /// <summary>
            /// Sits in a sibling folder next to BaseUrl's path rather than under it, so it would
            /// not follow a change to BaseUrl.
            /// </summary>
            public const string QuickStartGuide = "https://help.pattern-vendor.example/docs/patternsmith-11-quick-start-guide/";
            /// <summary>
            /// The two hotkey pages end without a slash, unlike BaseUrl; as plain strings the two
            /// forms never compare equal, so any lookup by exact text must use the form written
            /// here.
            /// </summary>
            public const string MainWindowHotKeys = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/project-window-hotkeys";
            public const string EditorWindowHotKeys = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/editor-window-hotkeys";
            /// <summary>
            /// Attaches the section query straight to the root path, with no slash before it.
            /// </summary>
            public const string SmoothPatterns = "https://help.pattern-vendor.example/docs/patternsmith-11?section=smooth";
            /// <summary>
            /// Preferences names the page with a trailing slash, while PreferencesGeneral names the
            /// same page without one and adds the general section; both spellings of one page
            /// coexist here.
            /// </summary>
            public const string Preferences = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/file-tab/preferences/";
            public const string PreferencesGeneral = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/file-tab/preferences?section=general";

            // Nest
            public const string NestleMode = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=nestle-mode";
            public const string MoveFreelyMode = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=move-freely-mode";
            public const string AutoFit = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=auto-fit";
            public const string FreeZoom = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=free-zoom";
            public const string SnapHorizontalVertical = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=snap-horizonal-vertical";
            public const string SpacingOverrides = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nesting-mode?section=spacing-overrides";
            /// <summary>
            /// The Copy entries point at the nesting-tab duplicate page; PatternDuplicateDelta,
            /// PatternDuplicateArray and PatternMirror further down use the same three section
            /// values but on the patterns-tab page, so similar names lead to different pages.
            /// </summary>
            public const string CopyDuplicateDelta = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/duplicate?section=duplicate-delta";
            public const string CopyDuplicateArray = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/duplicate?section=duplicate-array";
            public const string CopyMirror = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/duplicate?section=duplicate-mirror";
            /// <summary>
            /// MaterialWidth and CurrentMaterial below share the choosing-material section, while
            /// OpenMaterialLibrary has its own section of that page.
            /// </summary>
            public const string OpenMaterialLibrary = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/materials?section=material-library";
            public const string MaterialWidth = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/materials?section=choosing-material";
            public const string CurrentMaterial = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/materials?section=choosing-material";
            public const string NestSelection = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nest?section=nest";
            public const string AdaptToPlotterLength = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nest?section=adapt-to-plotter-length";
            public const string AdaptWhenPlotterChanges = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/nest?section=adapt-when-plotter-changes";
            /// <summary>
            /// NestingBounds names the bounds page as a whole; the three Check and Stop entries
            /// after it are sections of the same page written without the trailing slash.
            /// </summary>
            public const string NestingBounds = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/bounds/";
            public const string CheckOverlaps = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/bounds?section=check-overlaps";
            public const string CheckOutOfBounds = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/bounds?section=check-out-of-bounds";
            public const string StopCheckingBounds = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/bounds?section=stop-checking-bounds";
            /// <summary>
            /// Names the whole autonest page with no section.
            /// </summary>
            public const string Autonest = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/nesting-tab/autonest/";

            // Patterns
            public const string ConfigurePlacementGroups = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/group?section=configure";
            public const string ArrangePatternsByPlacementGroup = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/group?section=arrange-patterns";
            public const string PatternDuplicateDelta = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/duplicate?section=duplicate-delta";
            public const string PatternDuplicateArray = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/duplicate?section=duplicate-array";
            public const string PatternMirror = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/duplicate?section=duplicate-mirror";
            /// <summary>
            /// Five geometry sections, from digitize to extract-patterns, all on one page.
            /// </summary>
            public const string DigitizePattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/geometry?section=digitize";
            public const string CreateBoxPattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/geometry?section=create-box-pattern";
            public const string ScalePattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/geometry?section=scale";
            public const string CombinePattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/geometry?section=combine";
            public const string ExtractPattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/geometry?section=extract-patterns";
            /// <summary>
            /// The three Modify entries are sections of one properties page.
            /// </summary>
            public const string ModifyPatternNotches = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/properties?section=modify-notches";
            public const string ModifyPatternText = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/properties?section=modify-text-and-barcodes";
            public const string ModifyPatternRegisterMarkers = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/properties?section=modify-register-markers";
            /// <summary>
            /// Names a whole page under the patterns tab; CutOptimization, further down, is instead
            /// a section of the pattern editor's cut-ready tab, so the two are separate targets.
            /// </summary>
            public const string PatternOptimize = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/patterns-tab/cutting-speed-optimization/";

            // Integration
            public const string CadShotMobile = "https://help.pattern-vendor.example/docs/cadshot-mobile/";
            public const string CadShotVision = "https://help.pattern-vendor.example/docs/cadshot/";
            public const string HideShot = "https://help.pattern-vendor.example/docs/hideshot/";
            public const string Revolver = "https://help.pattern-vendor.example/docs/revolver/";
            public const string Slicer = "https://help.pattern-vendor.example/docs/slicer/";
            public const string Templates = "https://help.pattern-vendor.example/docs/templates/";

            // Plotter Configuration
            public const string AddPlotter = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration?section=adding-cutting-machine";
            public const string RemovePlotter = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration/";
            public const string ImportPlotters = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration/";
            public const string ExportPlotters = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration/";
            public const string PlotterProperties = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration?section=plotter-cutter-properties";
            public const string SelectedPlotter = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotter-configuration?section=selecting-plotter-cutter";

            // Cutting Options
            public const string PlotOptions = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting/plot-options/";
            /// <summary>
            /// The three sorting entries are sections of the plot-options page, written without its
            /// trailing slash.
            /// </summary>
            public const string EnableReordering = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting/plot-options?section=sorting-enable";
            public const string RemoveCommonLines = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting/plot-options?section=sorting-common-lines";
            public const string DontCutLinesOnMaterialEdge = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting/plot-options?section=sorting-material-edge";
            public const string PlotToFile = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting?section=plot-to-file";
            public const string PlotCurrentTable = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting?section=current-table";
            public const string PlotCurrentSelection = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/cutting?section=current-selection";
            /// <summary>
            /// Although listed under Cutting Options, this address lives in the printshot folder,
            /// outside BaseUrl's path.
            /// </summary>
            public const string PlotPrintShot = "https://help.pattern-vendor.example/docs/printshot/plot-cut-tab?section=printshot-button";

            // Nesting Options
            public const string PlotQuota = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/nest?section=plot-quota";
            public const string ResetCutCount = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/nest?section=reset-cut-count";

            // Plotting Mode
            public const string PlotAutoFit = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotting-mode/";
            public const string PlotZoomAll = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/plot-cut-tab/plotting-mode/";

            // View Options
            public const string ProjectViewDocument = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=document";
            public const string ProjectViewSelection = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=selection";
            public const string ProjectViewZoomAll = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=zoom-all";
            public const string ProjectViewZoomSelection = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=zoom-selection";
            public const string ProjectViewZoomToPattern = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=zoom-to-pattern";
            public const string ProjectViewZoomToCopies = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=zoom-to-copies";
            public const string ShowPatternNames = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=show-pattern-names";
            public const string ShowPatternLabels = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=show-pattern-labels";
            public const string ShowPlacementGroups = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=show-placement-groups";
            public const string ShowTableRuler = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=show-table-ruler";
            public const string ProjectViewResetLayout = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/view-tab?section=reset-layout";
            
            // Tool Window
            public const string PatternFillColors = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/tool-windows/pattern?section=fill-color";
            public const string ToolProperties = "https://help.pattern-vendor.example/docs/patternsmith-11/project-window/tool-windows/toolbox?section=toolbox-tool-properties";

            // PrintShot
            public const string PrintShot = "https://help.pattern-vendor.example/docs/printshot/";
            public const string PrintShotAddMargin = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=add-margin";
            public const string PrintShotRemoveMargin = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=remove-margin";
            public const string PrintShotAddMasterMarker = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=add-master-marker";
            public const string PrintShotAddMissingMarkers = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=add-missing-markers";
            public const string PrintShotRemoveMarkers = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=add-remove-markers";
            public const string PrintShotRemoveFalsePositives = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=remove-false-positive";
            public const string PrintShotRetakeImage = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=retake-image";
            public const string PrintShotCancel = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=cancel";
            public const string PrintShotPlot = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=plot";
            public const string PrintShotSeparators = "https://help.pattern-vendor.example/docs/printshot/editor-window/ribbon?section=separate-image";

            // Pattern Editor
            public const string PatternEditor = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/";

            // Design
            
            // Create
            public const string PointCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/point/";
            public const string LinesCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/lines/";
            public const string LineCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/lines?section=line";
            public const string PolylineCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/lines?section=polyline";
            public const string CurveCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves/";
            public const string ArcCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=arc";
            public const string ArcSweepCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=arc-sweep";
            public const string BezierCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=bezier";
            public const string SplineCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=spline";
            /// <summary>
            /// ConicCreationTool names the conics page; Circle and Ellipse are its sections.
            /// </summary>
            public const string ConicCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/conics/";
            public const string CircleCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/conics?section=circle";
            public const string EllipseCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/conics?section=ellipse";
            /// <summary>
            /// PolygonsCreationTool is the whole page; Rectangle, Polygon and Triangle are sections
            /// of it, following the same family-then-member order.
            /// </summary>
            public const string PolygonsCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/polygons/";
            public const string RectangleCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/polygons?section=rectangle";
            public const string PolygonCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/polygons?section=polygon";
            public const string TriangleCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/polygons?section=triangle";
            /// <summary>
            /// TextsCreationTool names the texts page, and Text and Barcode are its sections.
            /// </summary>
            public const string TextsCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/texts/";
            public const string TextCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/texts?section=text";
            public const string BarcodeCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/texts?section=barcode";
            /// <summary>
            /// NotchCreationTool covers the notches page; the single, midpoint and evenly spaced
            /// entries are its sections.
            /// </summary>
            public const string NotchCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches/";
            public const string SingleNotchCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=single-notch";
            public const string MidpointNotchCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=midpoint-notch";
            public const string EvenlySpacedNotchCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=evenly-spaced-notches";
            /// <summary>
            /// The anchors page has no sections listed, so it stands alone like PointCreationTool.
            /// </summary>
            public const string AnchorCreationTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/anchors/";

            // Edit
            public const string OriginTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/origin/";
            public const string BreakTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/break/";
            public const string EditPointsTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/points/";
            public const string AddRemovePointsTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/points?section=add-remove";
            public const string PointAtDistanceTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/points?section=point-at-distance";
            /// <summary>
            /// AlignTools, plural, is the whole align page; AlignTool and AlignParallelTool are
            /// sections of it.
            /// </summary>
            public const string AlignTools = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/align/";
            public const string AlignTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/align?section=align-tool";
            public const string AlignParallelTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/align?section=align-parallel";
            public const string LengthTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/length/";
            /// <summary>
            /// ExtendTrimTool opens the whole page; AdvancedExtendTrimTool below opens its advanced
            /// section.
            /// </summary>
            public const string ExtendTrimTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/extend-trim/";
            public const string AdvancedExtendTrimTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/extend-trim?section=advanced-extend-trim";
            public const string MirrorTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/mirror/";

            // Action
            public const string CombineTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/combine/";
            public const string ReverseTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/reverse/";
            public const string FlipTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/flip/";
            public const string MergeTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/merge/";
            public const string MoveTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/move/";
            public const string RotateTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/rotate/";
            public const string ScaleTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/scale/";
            public const string ThinTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/thin/";
            public const string CircleToPointsTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/circle-to-points/";
            
            // Duplicate
            public const string DuplicateTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate/";
            public const string DuplicateArrayTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-array";
            public const string DuplicateDeltaTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-delta";
            public const string DuplicateOffsetTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-offset";
            public const string DuplicatePolarArrayTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-polar-array";

            // Replace
            public const string SplineReplaceTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/spline-replace/";
            public const string ArcFitTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/arc-fit/";
            public const string ArcOffsetTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/arc-offset/";
            public const string BezierReplaceTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/bezier-replace/";
            public const string BezierFitTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/bezier-fit/";
            public const string FilletTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/fillet/";
            public const string ArcFilletTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/fillet?section=arc-fillet";
            public const string BezierFilletTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/fillet?section=bezier-fillet";

            // Perimeter
            public const string PerimeterType = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/perimeter-tab?section=types";
            public const string PerimeterConstraints = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/perimeter-tab?section=constraints";
            public const string ValidateElementPerimeter = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/perimeter-tab?section=validate-element-perimeter";

            // Cut Ready
            public const string CutOptimization = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=cutting-speed-optimization";
            public const string CutOptimizationSetup = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=setup-dialog";
            public const string FindDuplicateElements = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=find-overlapping-elements";
            public const string PerimeterStartTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=start-elements";
            public const string PlotPriorityTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=plot-setup";

            // Pattern Editor View Tab
            public const string EntitySelection = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=selection";
            public const string EntityZoomAll = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=zoom-all";
            public const string EntityZoomSelected = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=zoom-selection";
            public const string EntityZoomBackgroundPhoto = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=zoom-background-photo";
            public const string ClearOriginals = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=relics";
            public const string ResetPatternEditorLayout = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/view-tab?section=window";

            // Toolbar
            public const string SelectorTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/selecting-elements/";
            public const string MeasureTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/measuring/";
            public const string OpenCloseGeometry = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/element-attributes?section=open-closed-geometry";
            public const string SmoothRoughGeometry = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/element-attributes?section=rough-smooth-geometry";
            public const string GroupUngroupElements = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/element-attributes?section=group-ungroup-elements";
            public const string ToolbarAlignment = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/element-attributes?section=alignment";
            public const string Fiducials = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/element-attributes?section=register-markers";
            /// <summary>
            /// The two seam entries are sections of one seams page.
            /// </summary>
            public const string SeamStyleSelectorTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/seams?section=seam-corner-styles";
            public const string SeamPresets = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/toolbar/seams?section=setting-seam-allowance-presets";

            // Bottom Controls
            public const string Grid = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/grid/";
            public const string GuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides/";
            public const string NormalGuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides?section=normal-guide";
            public const string AngleGuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides?section=angle-guide";
            public const string TangentGuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides?section=tangent-guide";
            public const string DistanceGuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides?section=distance-guide";
            public const string EraseGuideTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/bottom-controls/guides?section=erase-guides";
            
            // Background Photo
            public const string BackgroundPhotoMarkerTool = "https://help.pattern-vendor.example/docs/patternsmith-11/pattern-editor/background-photo?section=current-scaling";
        }

        /// <summary>
        /// The analyze-tab entries share one page: Export has the data section, and GraphView,
        /// JobView and ResetLayout all hold the same view address.
        /// </summary>
        public static class Synopsis
        {
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/synopsis/";
            public const string Export = "https://help.pattern-vendor.example/docs/synopsis/analyze-tab?section=data";
            public const string GraphView = "https://help.pattern-vendor.example/docs/synopsis/analyze-tab?section=view";
            public const string JobView = "https://help.pattern-vendor.example/docs/synopsis/analyze-tab?section=view";
            public const string ResetLayout = "https://help.pattern-vendor.example/docs/synopsis/analyze-tab?section=view";
        }

        /// <summary>
        /// Entries spread over the order, history, products and package tab pages, and many share
        /// one address. For example, ProductType through AddProjectFiles and BinProperty, eight
        /// names in all, resolve to the adding-new-product section.
        /// </summary>
        public static class Workflow
        {
            public const string BaseUrl = "https://help.pattern-vendor.example/docs/workflow-3/";
            public const string OpenOrder = "https://help.pattern-vendor.example/docs/workflow-3/order-tab?section=order-open";
            public const string OnlyShowIssues = "https://help.pattern-vendor.example/docs/workflow-3/order-tab?section=only-show-issues";
            public const string MaterialLibrary = "https://help.pattern-vendor.example/docs/workflow-3/order-tab?section=order-material-library";
            public const string CancelOrders = "https://help.pattern-vendor.example/docs/workflow-3/order-tab?section=cancel-orders";
            public const string ProcessOrders = "https://help.pattern-vendor.example/docs/workflow-3/order-tab?section=process-orders";
            /// <summary>
            /// The section value repeats the page name, history-tab.
            /// </summary>
            public const string HistoryTab = "https://help.pattern-vendor.example/docs/workflow-3/history-tab?section=history-tab";
            /// <summary>
            /// ClearFilterTags and RemoveProduct share the products-tab section; EditProduct,
            /// DoneProductEditing and CancelProductEditing share finishing-product.
            /// </summary>
            public const string ClearFilterTags = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=products-tab";
            public const string EditProduct = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=finishing-product";
            public const string RemoveProduct = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=products-tab";
            /// <summary>
            /// SelectColumnConfiguration and EditColumnConfiguration both resolve to the
            /// data-order-file section.
            /// </summary>
            public const string SelectColumnConfiguration = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=data-order-file";
            public const string ProductType = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string ProductName = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string ProductId = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string ImportProducts = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string CreateProduct = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string CopyProduct = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string AddProjectFiles = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            public const string DoneProductEditing = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=finishing-product";
            public const string CancelProductEditing = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=finishing-product";
            public const string EditColumnConfiguration = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=data-order-file";
            public const string RefreshTemplatesVariables = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-patterns";
            public const string BinProperty = "https://help.pattern-vendor.example/docs/workflow-3/products-tab?section=adding-new-product";
            /// <summary>
            /// The two Move entries are separate sections of the package-tab page.
            /// </summary>
            public const string MoveSelectedToDestination = "https://help.pattern-vendor.example/docs/workflow-3/package-tab?section=moving-selected-orders";
            public const string MoveAllToDestination = "https://help.pattern-vendor.example/docs/workflow-3/package-tab?section=moving-all-orders";
        }
    }
}
