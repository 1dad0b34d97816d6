namespace Quaneren.PatternSmith.Properties {
    public partial class Resources {
        
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }

        public static string FileRemoveError {
            get {
                return ResourceManager.GetString("FileRemoveError", resourceCulture);
            }
        }

        public static string FileWithColon {
            get {
                return ResourceManager.GetString("FileWithColon", resourceCulture);
            }
        }

        public static string Fill {
            get {
                return ResourceManager.GetString("Fill", resourceCulture);
            }
        }

        public static string FillColors {
            get {
                return ResourceManager.GetString("FillColors", resourceCulture);
            }
        }

        public static string FillColorsDescription {
            get {
                return ResourceManager.GetString("FillColorsDescription", resourceCulture);
            }
        }

        public static string Fillet {
            get {
                return ResourceManager.GetString("Fillet", resourceCulture);
            }
        }

        public static string FillGroupedPatterns {
            get {
                return ResourceManager.GetString("FillGroupedPatterns", resourceCulture);
            }
        }

        public static string FillHideWithAGrade {
            get {
                return ResourceManager.GetString("FillHideWithAGrade", resourceCulture);
            }
        }

        public static string FillOptions {
            get {
                return ResourceManager.GetString("FillOptions", resourceCulture);
            }
        }

        public static string FillTable {
            get {
                return ResourceManager.GetString("FillTable", resourceCulture);
            }
        }

        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }

        public static string FitEditor {
            get {
                return ResourceManager.GetString("FitEditor", resourceCulture);
            }
        }

        public static string FivePointSpacing {
            get {
                return ResourceManager.GetString("FivePointSpacing", resourceCulture);
            }
        }

        public static string Fixed {
            get {
                return ResourceManager.GetString("Fixed", resourceCulture);
            }
        }

        public static string FixPersistentIds {
            get {
                return ResourceManager.GetString("FixPersistentIds", resourceCulture);
            }
        }

        public static string Flaws {
            get {
                return ResourceManager.GetString("Flaws", resourceCulture);
            }
        }

        public static string Flip {
            get {
                return ResourceManager.GetString("Flip", resourceCulture);
            }
        }

        public static string FlipHorizontal {
            get {
                return ResourceManager.GetString("FlipHorizontal", resourceCulture);
            }
        }

        public static string FlipVertical {
            get {
                return ResourceManager.GetString("FlipVertical", resourceCulture);
            }
        }

        public static string FolderDoesNotExist {
            get {
                return ResourceManager.GetString("FolderDoesNotExist", resourceCulture);
            }
        }

        public static string FolderLabel {
            get {
                return ResourceManager.GetString("FolderLabel", resourceCulture);
            }
        }

        public static string FollowingPermissionsDisabled {
            get {
                return ResourceManager.GetString("FollowingPermissionsDisabled", resourceCulture);
            }
        }

        public static string FollowingPlotOptionsTurnedOff {
            get {
                return ResourceManager.GetString("FollowingPlotOptionsTurnedOff", resourceCulture);
            }
        }

        public static string FontButtonLabel {
            get {
                return ResourceManager.GetString("FontButtonLabel", resourceCulture);
            }
        }

        public static string FontFamily {
            get {
                return ResourceManager.GetString("FontFamily", resourceCulture);
            }
        }

        public static string FontsInstalledAppWillRestart {
            get {
                return ResourceManager.GetString("FontsInstalledAppWillRestart", resourceCulture);
            }
        }

        public static string FontsInstalledRestartRequired {
            get {
                return ResourceManager.GetString("FontsInstalledRestartRequired", resourceCulture);
            }
        }

        public static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }

        public static string FontsToElements {
            get {
                return ResourceManager.GetString("FontsToElements", resourceCulture);
            }
        }

        public static string Footer {
            get {
                return ResourceManager.GetString("Footer", resourceCulture);
            }
        }

        public static string Forge {
            get {
                return ResourceManager.GetString("Forge", resourceCulture);
            }
        }

        public static string ForgeAutoNesting {
            get {
                return ResourceManager.GetString("ForgeAutoNesting", resourceCulture);
            }
        }

        public static string ForgeDescription {
            get {
                return ResourceManager.GetString("ForgeDescription", resourceCulture);
            }
        }

        public static string FrameSize {
            get {
                return ResourceManager.GetString("FrameSize", resourceCulture);
            }
        }

        public static string FrameWidth {
            get {
                return ResourceManager.GetString("FrameWidth", resourceCulture);
            }
        }

        public static string Framing {
            get {
                return ResourceManager.GetString("Framing", resourceCulture);
            }
        }

        public static string FreeZoom {
            get {
                return ResourceManager.GetString("FreeZoom", resourceCulture);
            }
        }

        public static string French {
            get {
                return ResourceManager.GetString("French", resourceCulture);
            }
        }

        public static string FullPath {
            get {
                return ResourceManager.GetString("FullPath", resourceCulture);
            }
        }

        public static string FullScreen {
            get {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }

        public static string GbrImportOptionsDescription {
            get {
                return ResourceManager.GetString("GbrImportOptionsDescription", resourceCulture);
            }
        }

        public static string GbrOptions {
            get {
                return ResourceManager.GetString("GbrOptions", resourceCulture);
            }
        }

        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }

        public static string GenerateJobSummaryFilesHeader {
            get {
                return ResourceManager.GetString("GenerateJobSummaryFilesHeader", resourceCulture);
            }
        }

        public static string GeneratePatterns {
            get {
                return ResourceManager.GetString("GeneratePatterns", resourceCulture);
            }
        }

        public static string GeneratingElementsForPrintShotIssue {
            get {
                return ResourceManager.GetString("GeneratingElementsForPrintShotIssue", resourceCulture);
            }
        }

        public static string Geometry {
            get {
                return ResourceManager.GetString("Geometry", resourceCulture);
            }
        }

        public static string GeometryOptions {
            get {
                return ResourceManager.GetString("GeometryOptions", resourceCulture);
            }
        }

        public static string GoToJob {
            get {
                return ResourceManager.GetString("GoToJob", resourceCulture);
            }
        }

        public static string GoToOverlapSectionInNestingTab {
            get {
                return ResourceManager.GetString("GoToOverlapSectionInNestingTab", resourceCulture);
            }
        }

        public static string GoToProject {
            get {
                return ResourceManager.GetString("GoToProject", resourceCulture);
            }
        }

        public static string Grade {
            get {
                return ResourceManager.GetString("Grade", resourceCulture);
            }
        }

        public static string Grader {
            get {
                return ResourceManager.GetString("Grader", resourceCulture);
            }
        }

        public static string Grades {
            get {
                return ResourceManager.GetString("Grades", resourceCulture);
            }
        }

        public static string GradeUngradedPatternsAsPerfect {
            get {
                return ResourceManager.GetString("GradeUngradedPatternsAsPerfect", resourceCulture);
            }
        }

        public static string GradeUngradedPatternsDescription {
            get {
                return ResourceManager.GetString("GradeUngradedPatternsDescription", resourceCulture);
            }
        }

        public static string Graphics {
            get {
                return ResourceManager.GetString("Graphics", resourceCulture);
            }
        }

        public static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }

        public static string GridDensity {
            get {
                return ResourceManager.GetString("GridDensity", resourceCulture);
            }
        }

        public static string GridSnapping {
            get {
                return ResourceManager.GetString("GridSnapping", resourceCulture);
            }
        }

        public static string GripperRequiresCutoffEnabled {
            get {
                return ResourceManager.GetString("GripperRequiresCutoffEnabled", resourceCulture);
            }
        }

        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        public static string Grouped {
            get {
                return ResourceManager.GetString("Grouped", resourceCulture);
            }
        }

        public static string GroupElements {
            get {
                return ResourceManager.GetString("GroupElements", resourceCulture);
            }
        }

        public static string GroupElementsTip {
            get {
                return ResourceManager.GetString("GroupElementsTip", resourceCulture);
            }
        }

        public static string GroupVisibility {
            get {
                return ResourceManager.GetString("GroupVisibility", resourceCulture);
            }
        }

        public static string GroupVisibilityDescription {
            get {
                return ResourceManager.GetString("GroupVisibilityDescription", resourceCulture);
            }
        }

        public static string Guides {
            get {
                return ResourceManager.GetString("Guides", resourceCulture);
            }
        }

        public static string GuideSnapping {
            get {
                return ResourceManager.GetString("GuideSnapping", resourceCulture);
            }
        }

        public static string HardCorner {
            get {
                return ResourceManager.GetString("HardCorner", resourceCulture);
            }
        }

        public static string Hardware {
            get {
                return ResourceManager.GetString("Hardware", resourceCulture);
            }
        }

        public static string HasNestedCopies {
            get {
                return ResourceManager.GetString("HasNestedCopies", resourceCulture);
            }
        }

        public static string HasTemplatesData {
            get {
                return ResourceManager.GetString("HasTemplatesData", resourceCulture);
            }
        }

        public static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }

        public static string HeelHelpText {
            get {
                return ResourceManager.GetString("HeelHelpText", resourceCulture);
            }
        }

        public static string HeelLabel {
            get {
                return ResourceManager.GetString("HeelLabel", resourceCulture);
            }
        }

        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }

        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }

        public static string HideArea {
            get {
                return ResourceManager.GetString("HideArea", resourceCulture);
            }
        }

        public static string HideCentermarkWhenGridShowing {
            get {
                return ResourceManager.GetString("HideCentermarkWhenGridShowing", resourceCulture);
            }
        }

        public static string HideColor {
            get {
                return ResourceManager.GetString("HideColor", resourceCulture);
            }
        }

        public static string HideShot {
            get {
                return ResourceManager.GetString("HideShot", resourceCulture);
            }
        }

        public static string HideShotDescription {
            get {
                return ResourceManager.GetString("HideShotDescription", resourceCulture);
            }
        }

        public static string HideShotHelpDescription {
            get {
                return ResourceManager.GetString("HideShotHelpDescription", resourceCulture);
            }
        }

        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }

        public static string HomeAfterPass {
            get {
                return ResourceManager.GetString("HomeAfterPass", resourceCulture);
            }
        }

        public static string HomeWhenFinished {
            get {
                return ResourceManager.GetString("HomeWhenFinished", resourceCulture);
            }
        }

        public static string HorizFirst {
            get {
                return ResourceManager.GetString("HorizFirst", resourceCulture);
            }
        }

        public static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }

        public static string HorizontalLines {
            get {
                return ResourceManager.GetString("HorizontalLines", resourceCulture);
            }
        }

        public static string HorizontallyStacked {
            get {
                return ResourceManager.GetString("HorizontallyStacked", resourceCulture);
            }
        }

        public static string HorizVertSorting {
            get {
                return ResourceManager.GetString("HorizVertSorting", resourceCulture);
            }
        }

        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }

        public static string Hue {
            get {
                return ResourceManager.GetString("Hue", resourceCulture);
            }
        }

        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }

        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }

        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }

        public static string ImageOpacity {
            get {
                return ResourceManager.GetString("ImageOpacity", resourceCulture);
            }
        }

        public static string ImageQuality {
            get {
                return ResourceManager.GetString("ImageQuality", resourceCulture);
            }
        }

        public static string ImportCloseAllSettings {
            get {
                return ResourceManager.GetString("ImportCloseAllSettings", resourceCulture);
            }
        }

        public static string ImportElementCollection {
            get {
                return ResourceManager.GetString("ImportElementCollection", resourceCulture);
            }
        }

        public static string ImportExportHeader {
            get {
                return ResourceManager.GetString("ImportExportHeader", resourceCulture);
            }
        }

        public static string ImportOptimization {
            get {
                return ResourceManager.GetString("ImportOptimization", resourceCulture);
            }
        }

        public static string ImportPlotterConfigurationInternalError {
            get {
                return ResourceManager.GetString("ImportPlotterConfigurationInternalError", resourceCulture);
            }
        }

        public static string ImportPlotterConfigurationsIoError {
            get {
                return ResourceManager.GetString("ImportPlotterConfigurationsIoError", resourceCulture);
            }
        }

        public static string ImportSettingsFailedMessage {
            get {
                return ResourceManager.GetString("ImportSettingsFailedMessage", resourceCulture);
            }
        }

        public static string Include {
            get {
                return ResourceManager.GetString("Include", resourceCulture);
            }
        }

        public static string IncludeAllTables {
            get {
                return ResourceManager.GetString("IncludeAllTables", resourceCulture);
            }
        }

        public static string IncludeItemInQuotes {
            get {
                return ResourceManager.GetString("IncludeItemInQuotes", resourceCulture);
            }
        }

        public static string IncludeMaterials {
            get {
                return ResourceManager.GetString("IncludeMaterials", resourceCulture);
            }
        }

        public static string IncludeNests {
            get {
                return ResourceManager.GetString("IncludeNests", resourceCulture);
            }
        }

        public static string IncludePatterns {
            get {
                return ResourceManager.GetString("IncludePatterns", resourceCulture);
            }
        }

        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }

        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        public static string InGroup {
            get {
                return ResourceManager.GetString("InGroup", resourceCulture);
            }
        }

        public static string InitialCopyRotation {
            get {
                return ResourceManager.GetString("InitialCopyRotation", resourceCulture);
            }
        }

        public static string InitialRotation {
            get {
                return ResourceManager.GetString("InitialRotation", resourceCulture);
            }
        }

        public static string InkjetToolLabel {
            get {
                return ResourceManager.GetString("InkjetToolLabel", resourceCulture);
            }
        }

        public static string InLine {
            get {
                return ResourceManager.GetString("InLine", resourceCulture);
            }
        }

        public static string Input {
            get {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }

        public static string InSight {
            get {
                return ResourceManager.GetString("InSight", resourceCulture);
            }
        }

        public static string InternalError {
            get {
                return ResourceManager.GetString("InternalError", resourceCulture);
            }
        }

        public static string InternalOrder {
            get {
                return ResourceManager.GetString("InternalOrder", resourceCulture);
            }
        }

        public static string InvalidCadShotImageFileFormat {
            get {
                return ResourceManager.GetString("InvalidCadShotImageFileFormat", resourceCulture);
            }
        }

        public static string InvalidCalibrationFileHeader {
            get {
                return ResourceManager.GetString("InvalidCalibrationFileHeader", resourceCulture);
            }
        }

        public static string InvalidCalibrationFileMessage {
            get {
                return ResourceManager.GetString("InvalidCalibrationFileMessage", resourceCulture);
            }
        }

        public static string InvalidDwellTimeLabel {
            get {
                return ResourceManager.GetString("InvalidDwellTimeLabel", resourceCulture);
            }
        }

        public static string InvalidElementCount {
            get {
                return ResourceManager.GetString("InvalidElementCount", resourceCulture);
            }
        }

        public static string InvalidFilename {
            get {
                return ResourceManager.GetString("InvalidFilename", resourceCulture);
            }
        }

        public static string InvalidHeelLabel {
            get {
                return ResourceManager.GetString("InvalidHeelLabel", resourceCulture);
            }
        }

        public static string InvalidJobDataFileDirectory {
            get {
                return ResourceManager.GetString("InvalidJobDataFileDirectory", resourceCulture);
            }
        }

        public static string InvalidMaximumSpeedLabel {
            get {
                return ResourceManager.GetString("InvalidMaximumSpeedLabel", resourceCulture);
            }
        }

        public static string InvalidNameLabel {
            get {
                return ResourceManager.GetString("InvalidNameLabel", resourceCulture);
            }
        }

        public static string InvalidPerimeterNotClosedMessage {
            get {
                return ResourceManager.GetString("InvalidPerimeterNotClosedMessage", resourceCulture);
            }
        }

        public static string InvalidPerimeterOutsideInternalsMessage {
            get {
                return ResourceManager.GetString("InvalidPerimeterOutsideInternalsMessage", resourceCulture);
            }
        }

        public static string InvalidResolutionLabel {
            get {
                return ResourceManager.GetString("InvalidResolutionLabel", resourceCulture);
            }
        }

        public static string InvalidRotation {
            get {
                return ResourceManager.GetString("InvalidRotation", resourceCulture);
            }
        }

        public static string InvalidToeLabel {
            get {
                return ResourceManager.GetString("InvalidToeLabel", resourceCulture);
            }
        }

        public static string InvalidWidthLabel {
            get {
                return ResourceManager.GetString("InvalidWidthLabel", resourceCulture);
            }
        }

        public static string InvertSelection {
            get {
                return ResourceManager.GetString("InvertSelection", resourceCulture);
            }
        }

        public static string InvertZoomScrollDirection {
            get {
                return ResourceManager.GetString("InvertZoomScrollDirection", resourceCulture);
            }
        }

        public static string IssuesFoundInCurrentNestMessage {
            get {
                return ResourceManager.GetString("IssuesFoundInCurrentNestMessage", resourceCulture);
            }
        }

        public static string Japanese {
            get {
                return ResourceManager.GetString("Japanese", resourceCulture);
            }
        }

        public static string JobFinishPosition {
            get {
                return ResourceManager.GetString("JobFinishPosition", resourceCulture);
            }
        }

        public static string JobSummaryFiles {
            get {
                return ResourceManager.GetString("JobSummaryFiles", resourceCulture);
            }
        }

        public static string JobSummaryFolder {
            get {
                return ResourceManager.GetString("JobSummaryFolder", resourceCulture);
            }
        }

        public static string Join {
            get {
                return ResourceManager.GetString("Join", resourceCulture);
            }
        }

        public static string Keep {
            get {
                return ResourceManager.GetString("Keep", resourceCulture);
            }
        }

        public static string KeepEditing {
            get {
                return ResourceManager.GetString("KeepEditing", resourceCulture);
            }
        }

        public static string KeepElementsConnected {
            get {
                return ResourceManager.GetString("KeepElementsConnected", resourceCulture);
            }
        }

        public static string KeepElementsHighlightedWhenSelected {
            get {
                return ResourceManager.GetString("KeepElementsHighlightedWhenSelected", resourceCulture);
            }
        }

        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }

        public static string LabelAlignment {
            get {
                return ResourceManager.GetString("LabelAlignment", resourceCulture);
            }
        }

        public static string LabelColorWithColon {
            get {
                return ResourceManager.GetString("LabelColorWithColon", resourceCulture);
            }
        }

        public static string LabelFontSizeHelpText {
            get {
                return ResourceManager.GetString("LabelFontSizeHelpText", resourceCulture);
            }
        }

        public static string Labels {
            get {
                return ResourceManager.GetString("Labels", resourceCulture);
            }
        }

        public static string LabelSize {
            get {
                return ResourceManager.GetString("LabelSize", resourceCulture);
            }
        }

        public static string Labor {
            get {
                return ResourceManager.GetString("Labor", resourceCulture);
            }
        }

        public static string LaborHours {
            get {
                return ResourceManager.GetString("LaborHours", resourceCulture);
            }
        }

        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        public static string LastLabelConveyDelay {
            get {
                return ResourceManager.GetString("LastLabelConveyDelay", resourceCulture);
            }
        }

        public static string LastLabelConveyDelayHelpText {
            get {
                return ResourceManager.GetString("LastLabelConveyDelayHelpText", resourceCulture);
            }
        }

        public static string LaunchEditor {
            get {
                return ResourceManager.GetString("LaunchEditor", resourceCulture);
            }
        }

        public static string Layout {
            get {
                return ResourceManager.GetString("Layout", resourceCulture);
            }
        }

        public static string Lectra {
            get {
                return ResourceManager.GetString("Lectra", resourceCulture);
            }
        }

        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }

        public static string LegacyQuanerenFiles {
            get {
                return ResourceManager.GetString("LegacyQuanerenFiles", resourceCulture);
            }
        }

        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }

        public static string LengthWithColon {
            get {
                return ResourceManager.GetString("LengthWithColon", resourceCulture);
            }
        }

        public static string Library {
            get {
                return ResourceManager.GetString("Library", resourceCulture);
            }
        }

        public static string Licensing {
            get {
                return ResourceManager.GetString("Licensing", resourceCulture);
            }
        }

        public static string LimitedSnapPoints {
            get {
                return ResourceManager.GetString("LimitedSnapPoints", resourceCulture);
            }
        }

        public static string LimitedSnapPointsHelpText {
            get {
                return ResourceManager.GetString("LimitedSnapPointsHelpText", resourceCulture);
            }
        }

        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }

        public static string LineColor {
            get {
                return ResourceManager.GetString("LineColor", resourceCulture);
            }
        }

        public static string LineColorWithColon {
            get {
                return ResourceManager.GetString("LineColorWithColon", resourceCulture);
            }
        }

        public static string LineRemovalTolerance {
            get {
                return ResourceManager.GetString("LineRemovalTolerance", resourceCulture);
            }
        }

        public static string Lines {
            get {
                return ResourceManager.GetString("Lines", resourceCulture);
            }
        }

        public static string LineTolerance {
            get {
                return ResourceManager.GetString("LineTolerance", resourceCulture);
            }
        }

        public static string List1 {
            get {
                return ResourceManager.GetString("List1", resourceCulture);
            }
        }

        public static string List2 {
            get {
                return ResourceManager.GetString("List2", resourceCulture);
            }
        }

        public static string List3 {
            get {
                return ResourceManager.GetString("List3", resourceCulture);
            }
        }

        public static string List4 {
            get {
                return ResourceManager.GetString("List4", resourceCulture);
            }
        }

        public static string LoadingFiles {
            get {
                return ResourceManager.GetString("LoadingFiles", resourceCulture);
            }
        }

        public static string LoadLastCadShot {
            get {
                return ResourceManager.GetString("LoadLastCadShot", resourceCulture);
            }
        }

        public static string LoadLastProject {
            get {
                return ResourceManager.GetString("LoadLastProject", resourceCulture);
            }
        }

        public static string LoadLimitReached {
            get {
                return ResourceManager.GetString("LoadLimitReached", resourceCulture);
            }
        }

        public static string LoadPlotterConfigurationInternalError {
            get {
                return ResourceManager.GetString("LoadPlotterConfigurationInternalError", resourceCulture);
            }
        }

        public static string LoadPlotterConfigurationsIoError {
            get {
                return ResourceManager.GetString("LoadPlotterConfigurationsIoError", resourceCulture);
            }
        }

        public static string LocalHome {
            get {
                return ResourceManager.GetString("LocalHome", resourceCulture);
            }
        }

        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }

        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }

        public static byte[] MainWindowDock {
            get {
                object obj = ResourceManager.GetObject("MainWindowDock", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] MainWindowDockDebug {
            get {
                object obj = ResourceManager.GetObject("MainWindowDockDebug", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string MakeRecutNest {
            get {
                return ResourceManager.GetString("MakeRecutNest", resourceCulture);
            }
        }

        public static string MakeRecutNestDescription {
            get {
                return ResourceManager.GetString("MakeRecutNestDescription", resourceCulture);
            }
        }

        public static string MakeRecutNestWithInComplete {
            get {
                return ResourceManager.GetString("MakeRecutNestWithInComplete", resourceCulture);
            }
        }

        public static string MakeRecutNestWithIncompleteDescription {
            get {
                return ResourceManager.GetString("MakeRecutNestWithIncompleteDescription", resourceCulture);
            }
        }

        public static string ManualFrameConvey {
            get {
                return ResourceManager.GetString("ManualFrameConvey", resourceCulture);
            }
        }

        public static string ManualOptimizing {
            get {
                return ResourceManager.GetString("ManualOptimizing", resourceCulture);
            }
        }

        public static string Margin {
            get {
                return ResourceManager.GetString("Margin", resourceCulture);
            }
        }

        public static string Markers {
            get {
                return ResourceManager.GetString("Markers", resourceCulture);
            }
        }

        public static string MarkFirstByPattern {
            get {
                return ResourceManager.GetString("MarkFirstByPattern", resourceCulture);
            }
        }

        public static string MarkingToolLabel {
            get {
                return ResourceManager.GetString("MarkingToolLabel", resourceCulture);
            }
        }

        public static string MarkingTools {
            get {
                return ResourceManager.GetString("MarkingTools", resourceCulture);
            }
        }

        public static string MarkOrder {
            get {
                return ResourceManager.GetString("MarkOrder", resourceCulture);
            }
        }

        public static string MarkThenContinue {
            get {
                return ResourceManager.GetString("MarkThenContinue", resourceCulture);
            }
        }

        public static string MarkThenGoHome {
            get {
                return ResourceManager.GetString("MarkThenGoHome", resourceCulture);
            }
        }

        public static string MarkUnfinishedCopesForRecutOnFailedJob {
            get {
                return ResourceManager.GetString("MarkUnfinishedCopesForRecutOnFailedJob", resourceCulture);
            }
        }

        public static string MatchSeamStylesUndoDescription {
            get {
                return ResourceManager.GetString("MatchSeamStylesUndoDescription", resourceCulture);
            }
        }

        public static string MatchSeamStylesUndoTitle {
            get {
                return ResourceManager.GetString("MatchSeamStylesUndoTitle", resourceCulture);
            }
        }

        public static string Material {
            get {
                return ResourceManager.GetString("Material", resourceCulture);
            }
        }

        public static string Material_Library {
            get {
                return ResourceManager.GetString("Material Library", resourceCulture);
            }
        }

        public static string MaterialAlignment {
            get {
                return ResourceManager.GetString("MaterialAlignment", resourceCulture);
            }
        }

        public static string MaterialColorScheme {
            get {
                return ResourceManager.GetString("MaterialColorScheme", resourceCulture);
            }
        }

        public static string MaterialColorSchemeOptions {
            get {
                return ResourceManager.GetString("MaterialColorSchemeOptions", resourceCulture);
            }
        }

        public static string MaterialEdgeTolerance {
            get {
                return ResourceManager.GetString("MaterialEdgeTolerance", resourceCulture);
            }
        }

        public static string MaterialId {
            get {
                return ResourceManager.GetString("MaterialId", resourceCulture);
            }
        }

        public static string MaterialLibNotFoundYesNoQueery {
            get {
                return ResourceManager.GetString("MaterialLibNotFoundYesNoQueery", resourceCulture);
            }
        }

        public static string MaterialLibrary {
            get {
                return ResourceManager.GetString("MaterialLibrary", resourceCulture);
            }
        }

        public static string MaterialLibraryConnectionBroken {
            get {
                return ResourceManager.GetString("MaterialLibraryConnectionBroken", resourceCulture);
            }
        }

        public static string MaterialLibraryNotFound {
            get {
                return ResourceManager.GetString("MaterialLibraryNotFound", resourceCulture);
            }
        }

        public static string MaterialLibraryServer {
            get {
                return ResourceManager.GetString("MaterialLibraryServer", resourceCulture);
            }
        }

        public static string MaterialNoLongerExistsInProject {
            get {
                return ResourceManager.GetString("MaterialNoLongerExistsInProject", resourceCulture);
            }
        }

        public static string Materials {
            get {
                return ResourceManager.GetString("Materials", resourceCulture);
            }
        }

        public static string MaterialsAndNests {
            get {
                return ResourceManager.GetString("MaterialsAndNests", resourceCulture);
            }
        }

        public static string MaterialWithColon {
            get {
                return ResourceManager.GetString("MaterialWithColon", resourceCulture);
            }
        }

        public static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }

        public static string MaxFrameWidth {
            get {
                return ResourceManager.GetString("MaxFrameWidth", resourceCulture);
            }
        }

        public static string MaximumArea {
            get {
                return ResourceManager.GetString("MaximumArea", resourceCulture);
            }
        }

        public static string MaximumAreaThatCouldBeFound {
            get {
                return ResourceManager.GetString("MaximumAreaThatCouldBeFound", resourceCulture);
            }
        }

        public static string MaximumDiameter {
            get {
                return ResourceManager.GetString("MaximumDiameter", resourceCulture);
            }
        }

        public static string MaximumDurationToTestForIntersections {
            get {
                return ResourceManager.GetString("MaximumDurationToTestForIntersections", resourceCulture);
            }
        }

        public static string MaximumPosition {
            get {
                return ResourceManager.GetString("MaximumPosition", resourceCulture);
            }
        }

        public static string MaximumSize {
            get {
                return ResourceManager.GetString("MaximumSize", resourceCulture);
            }
        }

        public static string MaximumSpeedLabel {
            get {
                return ResourceManager.GetString("MaximumSpeedLabel", resourceCulture);
            }
        }

        public static string MaxPlotterAcceleration {
            get {
                return ResourceManager.GetString("MaxPlotterAcceleration", resourceCulture);
            }
        }

        public static string MaxPlotterAccelerationHelpText {
            get {
                return ResourceManager.GetString("MaxPlotterAccelerationHelpText", resourceCulture);
            }
        }

        public static string Measure {
            get {
                return ResourceManager.GetString("Measure", resourceCulture);
            }
        }

        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }

        public static string Merge {
            get {
                return ResourceManager.GetString("Merge", resourceCulture);
            }
        }

        public static string MidNotch {
            get {
                return ResourceManager.GetString("MidNotch", resourceCulture);
            }
        }

        public static string MidpointNotches {
            get {
                return ResourceManager.GetString("MidpointNotches", resourceCulture);
            }
        }

        public static string Minimum {
            get {
                return ResourceManager.GetString("Minimum", resourceCulture);
            }
        }

        public static string MinimumArea {
            get {
                return ResourceManager.GetString("MinimumArea", resourceCulture);
            }
        }

        public static string MinimumAreaThatCouldBeFound {
            get {
                return ResourceManager.GetString("MinimumAreaThatCouldBeFound", resourceCulture);
            }
        }
    }
}
