namespace Quaneren.Presentation.Core.Properties {
    public partial class Resources {
        
        public static string DotsPerCentimeterLabel {
            get {
                return ResourceManager.GetString("DotsPerCentimeterLabel", resourceCulture);
            }
        }
        
        public static string DotsPerCentimeterToolTip {
            get {
                return ResourceManager.GetString("DotsPerCentimeterToolTip", resourceCulture);
            }
        }
        
        public static string DotsPerFootLabel {
            get {
                return ResourceManager.GetString("DotsPerFootLabel", resourceCulture);
            }
        }
        
        public static string DotsPerFootToolTip {
            get {
                return ResourceManager.GetString("DotsPerFootToolTip", resourceCulture);
            }
        }
        
        public static string DotsPerInchLabel {
            get {
                return ResourceManager.GetString("DotsPerInchLabel", resourceCulture);
            }
        }
        
        public static string DotsPerInchToolTip {
            get {
                return ResourceManager.GetString("DotsPerInchToolTip", resourceCulture);
            }
        }
        
        public static string DotsPerMeterLabel {
            get {
                return ResourceManager.GetString("DotsPerMeterLabel", resourceCulture);
            }
        }
        
        public static string DotsPerMeterToolTip {
            get {
                return ResourceManager.GetString("DotsPerMeterToolTip", resourceCulture);
            }
        }
        
        public static string DotsPerMillimeterLabel {
            get {
                return ResourceManager.GetString("DotsPerMillimeterLabel", resourceCulture);
            }
        }
        
        public static string DotsPerMillimeterToolTip {
            get {
                return ResourceManager.GetString("DotsPerMillimeterToolTip", resourceCulture);
            }
        }
        
        public static string DotsPerYardLabel {
            get {
                return ResourceManager.GetString("DotsPerYardLabel", resourceCulture);
            }
        }
        
        public static string DotsPerYardToolTip {
            get {
                return ResourceManager.GetString("DotsPerYardToolTip", resourceCulture);
            }
        }
        
        public static string DoublesFilter {
            get {
                return ResourceManager.GetString("DoublesFilter", resourceCulture);
            }
        }
        
        public static string Down {
            get {
                return ResourceManager.GetString("Down", resourceCulture);
            }
        }
        
        public static string DraggableItem {
            get {
                return ResourceManager.GetString("DraggableItem", resourceCulture);
            }
        }
        
        public static string DragPatternsReportDescription {
            get {
                return ResourceManager.GetString("DragPatternsReportDescription", resourceCulture);
            }
        }
        
        public static string DropHereToAddToAllProjects {
            get {
                return ResourceManager.GetString("DropHereToAddToAllProjects", resourceCulture);
            }
        }
        
        public static string DropHereToAddToSelectedProject {
            get {
                return ResourceManager.GetString("DropHereToAddToSelectedProject", resourceCulture);
            }
        }
        
        public static string DropImageText {
            get {
                return ResourceManager.GetString("DropImageText", resourceCulture);
            }
        }
        
        public static string Duplicate {
            get {
                return ResourceManager.GetString("Duplicate", resourceCulture);
            }
        }
        
        public static string DuplicateArray {
            get {
                return ResourceManager.GetString("DuplicateArray", resourceCulture);
            }
        }
        
        public static string DuplicateArrayTool {
            get {
                return ResourceManager.GetString("DuplicateArrayTool", resourceCulture);
            }
        }
        
        public static string DuplicateArrayToolDescription {
            get {
                return ResourceManager.GetString("DuplicateArrayToolDescription", resourceCulture);
            }
        }
        
        public static string DuplicateArrayToolUndoDescription {
            get {
                return ResourceManager.GetString("DuplicateArrayToolUndoDescription", resourceCulture);
            }
        }
        
        public static string DuplicateArrayUndoHeader {
            get {
                return ResourceManager.GetString("DuplicateArrayUndoHeader", resourceCulture);
            }
        }
        
        public static string DuplicateDeltaLabel {
            get {
                return ResourceManager.GetString("DuplicateDeltaLabel", resourceCulture);
            }
        }
        
        public static string DuplicateDeltaTool {
            get {
                return ResourceManager.GetString("DuplicateDeltaTool", resourceCulture);
            }
        }
        
        public static string DuplicateDeltaToolDescription {
            get {
                return ResourceManager.GetString("DuplicateDeltaToolDescription", resourceCulture);
            }
        }
        
        public static string DuplicateDeltaUndoHeader {
            get {
                return ResourceManager.GetString("DuplicateDeltaUndoHeader", resourceCulture);
            }
        }
        
        public static string DuplicateOffsetLabel {
            get {
                return ResourceManager.GetString("DuplicateOffsetLabel", resourceCulture);
            }
        }
        
        public static string DuplicateOffsetTool {
            get {
                return ResourceManager.GetString("DuplicateOffsetTool", resourceCulture);
            }
        }
        
        public static string DuplicateOffsetToolDescription {
            get {
                return ResourceManager.GetString("DuplicateOffsetToolDescription", resourceCulture);
            }
        }
        
        public static string DuplicateOffsetUndoHeader {
            get {
                return ResourceManager.GetString("DuplicateOffsetUndoHeader", resourceCulture);
            }
        }
        
        public static string DuplicatePolarArrayLabel {
            get {
                return ResourceManager.GetString("DuplicatePolarArrayLabel", resourceCulture);
            }
        }
        
        public static string DuplicatePolarArrayTool {
            get {
                return ResourceManager.GetString("DuplicatePolarArrayTool", resourceCulture);
            }
        }
        
        public static string DuplicatePolarArrayToolDescription {
            get {
                return ResourceManager.GetString("DuplicatePolarArrayToolDescription", resourceCulture);
            }
        }
        
        public static string DuplicatePolarArrayUndoHeader {
            get {
                return ResourceManager.GetString("DuplicatePolarArrayUndoHeader", resourceCulture);
            }
        }
        
        public static string DuplicatePosition {
            get {
                return ResourceManager.GetString("DuplicatePosition", resourceCulture);
            }
        }
        
        public static string DuplicatePositionToolDescription {
            get {
                return ResourceManager.GetString("DuplicatePositionToolDescription", resourceCulture);
            }
        }
        
        public static string EdgeSpacing {
            get {
                return ResourceManager.GetString("EdgeSpacing", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EditHistory {
            get {
                return ResourceManager.GetString("EditHistory", resourceCulture);
            }
        }
        
        public static string EditHistoryDescription {
            get {
                return ResourceManager.GetString("EditHistoryDescription", resourceCulture);
            }
        }
        
        public static string Editing {
            get {
                return ResourceManager.GetString("Editing", resourceCulture);
            }
        }
        
        public static string EditOffsets {
            get {
                return ResourceManager.GetString("EditOffsets", resourceCulture);
            }
        }
        
        public static string EditPattern {
            get {
                return ResourceManager.GetString("EditPattern", resourceCulture);
            }
        }
        
        public static string EditPresets {
            get {
                return ResourceManager.GetString("EditPresets", resourceCulture);
            }
        }
        
        public static string Efficiency {
            get {
                return ResourceManager.GetString("Efficiency", resourceCulture);
            }
        }
        
        public static string EfficiencyWithPercentSymbol {
            get {
                return ResourceManager.GetString("EfficiencyWithPercentSymbol", resourceCulture);
            }
        }
        
        public static string EighthRotation {
            get {
                return ResourceManager.GetString("EighthRotation", resourceCulture);
            }
        }
        
        public static string Element {
            get {
                return ResourceManager.GetString("Element", resourceCulture);
            }
        }
        
        public static string ElementDetection {
            get {
                return ResourceManager.GetString("ElementDetection", resourceCulture);
            }
        }
        
        public static string ElementDirection {
            get {
                return ResourceManager.GetString("ElementDirection", resourceCulture);
            }
        }
        
        public static string ElementGroups {
            get {
                return ResourceManager.GetString("ElementGroups", resourceCulture);
            }
        }
        
        public static string ElementHighlightSize {
            get {
                return ResourceManager.GetString("ElementHighlightSize", resourceCulture);
            }
        }
        
        public static string ElementLengthLabel {
            get {
                return ResourceManager.GetString("ElementLengthLabel", resourceCulture);
            }
        }
        
        public static string ElementOptimizationCanceled {
            get {
                return ResourceManager.GetString("ElementOptimizationCanceled", resourceCulture);
            }
        }
        
        public static string ElementProperties {
            get {
                return ResourceManager.GetString("ElementProperties", resourceCulture);
            }
        }
        
        public static string Elements {
            get {
                return ResourceManager.GetString("Elements", resourceCulture);
            }
        }
        
        public static string ElementType {
            get {
                return ResourceManager.GetString("ElementType", resourceCulture);
            }
        }
        
        public static string ElementTypes {
            get {
                return ResourceManager.GetString("ElementTypes", resourceCulture);
            }
        }
        
        public static string Ellipse {
            get {
                return ResourceManager.GetString("Ellipse", resourceCulture);
            }
        }
        
        public static string EllipseCoordinatesLabel {
            get {
                return ResourceManager.GetString("EllipseCoordinatesLabel", resourceCulture);
            }
        }
        
        public static string EllipseCreationTool {
            get {
                return ResourceManager.GetString("EllipseCreationTool", resourceCulture);
            }
        }
        
        public static string EllipseCreationToolDescription {
            get {
                return ResourceManager.GetString("EllipseCreationToolDescription", resourceCulture);
            }
        }
        
        public static string EllipsePropertiesLabel {
            get {
                return ResourceManager.GetString("EllipsePropertiesLabel", resourceCulture);
            }
        }
        
        public static string Ellipsis {
            get {
                return ResourceManager.GetString("Ellipsis", resourceCulture);
            }
        }
        
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        public static string EmptyNameLabel {
            get {
                return ResourceManager.GetString("EmptyNameLabel", resourceCulture);
            }
        }
        
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        public static string EnableAutoSave {
            get {
                return ResourceManager.GetString("EnableAutoSave", resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        public static string EnableDataCollection {
            get {
                return ResourceManager.GetString("EnableDataCollection", resourceCulture);
            }
        }
        
        public static string EnableElementListInToolPanel {
            get {
                return ResourceManager.GetString("EnableElementListInToolPanel", resourceCulture);
            }
        }
        
        public static string EnableLongCurveOffset {
            get {
                return ResourceManager.GetString("EnableLongCurveOffset", resourceCulture);
            }
        }
        
        public static string EnablePlotPriority {
            get {
                return ResourceManager.GetString("EnablePlotPriority", resourceCulture);
            }
        }
        
        public static string EnableSeamAllowances {
            get {
                return ResourceManager.GetString("EnableSeamAllowances", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string EndHandle {
            get {
                return ResourceManager.GetString("EndHandle", resourceCulture);
            }
        }
        
        public static string EndLabel {
            get {
                return ResourceManager.GetString("EndLabel", resourceCulture);
            }
        }
        
        public static string EndPoint {
            get {
                return ResourceManager.GetString("EndPoint", resourceCulture);
            }
        }
        
        public static string EndStyle {
            get {
                return ResourceManager.GetString("EndStyle", resourceCulture);
            }
        }
        
        public static string EntityOptimizationProcessWindowTitle {
            get {
                return ResourceManager.GetString("EntityOptimizationProcessWindowTitle", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string EvenlySpacedNotches {
            get {
                return ResourceManager.GetString("EvenlySpacedNotches", resourceCulture);
            }
        }
        
        public static string EvenlySpacedNotchesTool {
            get {
                return ResourceManager.GetString("EvenlySpacedNotchesTool", resourceCulture);
            }
        }
        
        public static string EvenlySpacedNotchesToolDescription {
            get {
                return ResourceManager.GetString("EvenlySpacedNotchesToolDescription", resourceCulture);
            }
        }
        
        public static string Event {
            get {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }
        
        public static string Exclude {
            get {
                return ResourceManager.GetString("Exclude", resourceCulture);
            }
        }
        
        public static string ExcludeFromPerimeter {
            get {
                return ResourceManager.GetString("ExcludeFromPerimeter", resourceCulture);
            }
        }
        
        public static string ExecutionLabel {
            get {
                return ResourceManager.GetString("ExecutionLabel", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }
        
        public static string Extend {
            get {
                return ResourceManager.GetString("Extend", resourceCulture);
            }
        }
        
        public static string ExtendLabel {
            get {
                return ResourceManager.GetString("ExtendLabel", resourceCulture);
            }
        }
        
        public static string ExtendOrTrim {
            get {
                return ResourceManager.GetString("ExtendOrTrim", resourceCulture);
            }
        }
        
        public static string ExtendSeamStyleLabel {
            get {
                return ResourceManager.GetString("ExtendSeamStyleLabel", resourceCulture);
            }
        }
        
        public static string ExtendTool {
            get {
                return ResourceManager.GetString("ExtendTool", resourceCulture);
            }
        }
        
        public static string ExtendToolDescription {
            get {
                return ResourceManager.GetString("ExtendToolDescription", resourceCulture);
            }
        }
        
        public static string ExtendToRay {
            get {
                return ResourceManager.GetString("ExtendToRay", resourceCulture);
            }
        }
        
        public static string ExtendUndoHeader {
            get {
                return ResourceManager.GetString("ExtendUndoHeader", resourceCulture);
            }
        }
        
        public static string ExternalLabel {
            get {
                return ResourceManager.GetString("ExternalLabel", resourceCulture);
            }
        }
        
        public static string Factor {
            get {
                return ResourceManager.GetString("Factor", resourceCulture);
            }
        }
        
        public static string FactorsLabel {
            get {
                return ResourceManager.GetString("FactorsLabel", resourceCulture);
            }
        }
        
        public static string FailedImportingFilesError {
            get {
                return ResourceManager.GetString("FailedImportingFilesError", resourceCulture);
            }
        }
        
        public static string FailedParsePipeName {
            get {
                return ResourceManager.GetString("FailedParsePipeName", resourceCulture);
            }
        }
        
        public static string FailedParsingMaterailGroupData {
            get {
                return ResourceManager.GetString("FailedParsingMaterailGroupData", resourceCulture);
            }
        }
        
        public static string FailedParsingServerName {
            get {
                return ResourceManager.GetString("FailedParsingServerName", resourceCulture);
            }
        }
        
        public static string FallbackTool {
            get {
                return ResourceManager.GetString("FallbackTool", resourceCulture);
            }
        }
        
        public static string Feet {
            get {
                return ResourceManager.GetString("Feet", resourceCulture);
            }
        }
        
        public static string FeetLabel {
            get {
                return ResourceManager.GetString("FeetLabel", resourceCulture);
            }
        }
        
        public static string FeetPerSecondLabel {
            get {
                return ResourceManager.GetString("FeetPerSecondLabel", resourceCulture);
            }
        }
        
        public static string FeetPerSecondSquaredLabel {
            get {
                return ResourceManager.GetString("FeetPerSecondSquaredLabel", resourceCulture);
            }
        }
        
        public static string FeetPerSecondSquaredToolTip {
            get {
                return ResourceManager.GetString("FeetPerSecondSquaredToolTip", resourceCulture);
            }
        }
        
        public static string FeetPerSecondToolTip {
            get {
                return ResourceManager.GetString("FeetPerSecondToolTip", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string FileBrowsePrompt {
            get {
                return ResourceManager.GetString("FileBrowsePrompt", resourceCulture);
            }
        }
        
        public static string FileCurrentlyBeingImported {
            get {
                return ResourceManager.GetString("FileCurrentlyBeingImported", resourceCulture);
            }
        }
        
        public static string FileDialogCrashError {
            get {
                return ResourceManager.GetString("FileDialogCrashError", resourceCulture);
            }
        }
        
        public static string FileDoesNotExist {
            get {
                return ResourceManager.GetString("FileDoesNotExist", resourceCulture);
            }
        }
        
        public static string FileFilterAama {
            get {
                return ResourceManager.GetString("FileFilterAama", resourceCulture);
            }
        }
        
        public static string FileFilterAbl {
            get {
                return ResourceManager.GetString("FileFilterAbl", resourceCulture);
            }
        }
        
        public static string FileFilterAudaces {
            get {
                return ResourceManager.GetString("FileFilterAudaces", resourceCulture);
            }
        }
        
        public static string FileFilterQuaneren {
            get {
                return ResourceManager.GetString("FileFilterQuaneren", resourceCulture);
            }
        }
        
        public static string FileFilterCadShot {
            get {
                return ResourceManager.GetString("FileFilterCadShot", resourceCulture);
            }
        }
        
        public static string FileFilterCadShotImage {
            get {
                return ResourceManager.GetString("FileFilterCadShotImage", resourceCulture);
            }
        }
        
        public static string FileFilterDxf {
            get {
                return ResourceManager.GetString("FileFilterDxf", resourceCulture);
            }
        }
        
        public static string FileFilterEastman {
            get {
                return ResourceManager.GetString("FileFilterEastman", resourceCulture);
            }
        }
        
        public static string FileFilterExportAudaces {
            get {
                return ResourceManager.GetString("FileFilterExportAudaces", resourceCulture);
            }
        }
        
        public static string FileFilterExportDxf {
            get {
                return ResourceManager.GetString("FileFilterExportDxf", resourceCulture);
            }
        }
        
        public static string FileFilterExportEastman {
            get {
                return ResourceManager.GetString("FileFilterExportEastman", resourceCulture);
            }
        }
        
        public static string FileFilterExportGerber {
            get {
                return ResourceManager.GetString("FileFilterExportGerber", resourceCulture);
            }
        }
        
        public static string FileFilterExportProject {
            get {
                return ResourceManager.GetString("FileFilterExportProject", resourceCulture);
            }
        }
        
        public static string FileFilterExportPsxml {
            get {
                return ResourceManager.GetString("FileFilterExportPsxml", resourceCulture);
            }
        }
        
        public static string FileFilterGerber {
            get {
                return ResourceManager.GetString("FileFilterGerber", resourceCulture);
            }
        }
        
        public static string FileFilterHideShot {
            get {
                return ResourceManager.GetString("FileFilterHideShot", resourceCulture);
            }
        }
        
        public static string FileFilterNtv {
            get {
                return ResourceManager.GetString("FileFilterNtv", resourceCulture);
            }
        }
        
        public static string FileFilterPan {
            get {
                return ResourceManager.GetString("FileFilterPan", resourceCulture);
            }
        }
        
        public static string FileFilterPat {
            get {
                return ResourceManager.GetString("FileFilterPat", resourceCulture);
            }
        }
        
        public static string FileFilterPdf {
            get {
                return ResourceManager.GetString("FileFilterPdf", resourceCulture);
            }
        }
        
        public static string FileFilterPostScript {
            get {
                return ResourceManager.GetString("FileFilterPostScript", resourceCulture);
            }
        }
        
        public static string FileFilterProject {
            get {
                return ResourceManager.GetString("FileFilterProject", resourceCulture);
            }
        }
        
        public static string FileFilterPsxml {
            get {
                return ResourceManager.GetString("FileFilterPsxml", resourceCulture);
            }
        }
        
        public static string FileFilterTailorMade {
            get {
                return ResourceManager.GetString("FileFilterTailorMade", resourceCulture);
            }
        }
        
        public static string FileFilterTemplates {
            get {
                return ResourceManager.GetString("FileFilterTemplates", resourceCulture);
            }
        }
        
        public static string FilesPerProject {
            get {
                return ResourceManager.GetString("FilesPerProject", resourceCulture);
            }
        }
        
        public static string FileTypeNotSupported {
            get {
                return ResourceManager.GetString("FileTypeNotSupported", resourceCulture);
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
        
        public static string Fillets {
            get {
                return ResourceManager.GetString("Fillets", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string FilterByRadius {
            get {
                return ResourceManager.GetString("FilterByRadius", resourceCulture);
            }
        }
        
        public static string FilterByRotation {
            get {
                return ResourceManager.GetString("FilterByRotation", resourceCulture);
            }
        }
        
        public static string FilterByTool {
            get {
                return ResourceManager.GetString("FilterByTool", resourceCulture);
            }
        }
        
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        public static string FirstNotchFromEnd {
            get {
                return ResourceManager.GetString("FirstNotchFromEnd", resourceCulture);
            }
        }
        
        public static string FirstNotchFromStart {
            get {
                return ResourceManager.GetString("FirstNotchFromStart", resourceCulture);
            }
        }
        
        public static string FlattenedCollection {
            get {
                return ResourceManager.GetString("FlattenedCollection", resourceCulture);
            }
        }
        
        public static string Flip {
            get {
                return ResourceManager.GetString("Flip", resourceCulture);
            }
        }
        
        public static string FlipHorizontalTool {
            get {
                return ResourceManager.GetString("FlipHorizontalTool", resourceCulture);
            }
        }
        
        public static string FlipHorizontalToolDescription {
            get {
                return ResourceManager.GetString("FlipHorizontalToolDescription", resourceCulture);
            }
        }
        
        public static string FlipHorizontalUndoHeader {
            get {
                return ResourceManager.GetString("FlipHorizontalUndoHeader", resourceCulture);
            }
        }
        
        public static string FlipVerticalTool {
            get {
                return ResourceManager.GetString("FlipVerticalTool", resourceCulture);
            }
        }
        
        public static string FlipVerticalToolDescription {
            get {
                return ResourceManager.GetString("FlipVerticalToolDescription", resourceCulture);
            }
        }
        
        public static string FlipVerticalUndoHeader {
            get {
                return ResourceManager.GetString("FlipVerticalUndoHeader", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string FolderDoesNotExist {
            get {
                return ResourceManager.GetString("FolderDoesNotExist", resourceCulture);
            }
        }
        
        public static string Folders {
            get {
                return ResourceManager.GetString("Folders", resourceCulture);
            }
        }
        
        public static string Font {
            get {
                return ResourceManager.GetString("Font", resourceCulture);
            }
        }
        
        public static string ForceToPortrait {
            get {
                return ResourceManager.GetString("ForceToPortrait", resourceCulture);
            }
        }
        
        public static string Foreground {
            get {
                return ResourceManager.GetString("Foreground", resourceCulture);
            }
        }
        
        public static string Formatting {
            get {
                return ResourceManager.GetString("Formatting", resourceCulture);
            }
        }
        
        public static string Found {
            get {
                return ResourceManager.GetString("Found", resourceCulture);
            }
        }
        
        public static string FramePass {
            get {
                return ResourceManager.GetString("FramePass", resourceCulture);
            }
        }
        
        public static string FreeHandLabel {
            get {
                return ResourceManager.GetString("FreeHandLabel", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FromLabel {
            get {
                return ResourceManager.GetString("FromLabel", resourceCulture);
            }
        }
        
        public static string GColonLabel {
            get {
                return ResourceManager.GetString("GColonLabel", resourceCulture);
            }
        }
        
        public static string Geometry {
            get {
                return ResourceManager.GetString("Geometry", resourceCulture);
            }
        }
        
        public static string GeometryClosed {
            get {
                return ResourceManager.GetString("GeometryClosed", resourceCulture);
            }
        }
        
        public static string GeometryModifiedUndoHeader {
            get {
                return ResourceManager.GetString("GeometryModifiedUndoHeader", resourceCulture);
            }
        }
        
        public static string GeometryOptions {
            get {
                return ResourceManager.GetString("GeometryOptions", resourceCulture);
            }
        }
        
        public static string GeometryPoints {
            get {
                return ResourceManager.GetString("GeometryPoints", resourceCulture);
            }
        }
        
        public static string GerberFileOptions {
            get {
                return ResourceManager.GetString("GerberFileOptions", resourceCulture);
            }
        }
        
        public static string GerberInchHundredthsLabel {
            get {
                return ResourceManager.GetString("GerberInchHundredthsLabel", resourceCulture);
            }
        }
        
        public static string GerberInchThousandthsLabel {
            get {
                return ResourceManager.GetString("GerberInchThousandthsLabel", resourceCulture);
            }
        }
        
        public static string GerberIncludeAuxiliaryDrillToolLabel {
            get {
                return ResourceManager.GetString("GerberIncludeAuxiliaryDrillToolLabel", resourceCulture);
            }
        }
        
        public static string GerberIncludeCutToolLabel {
            get {
                return ResourceManager.GetString("GerberIncludeCutToolLabel", resourceCulture);
            }
        }
        
        public static string GerberIncludeDrillToolLabel {
            get {
                return ResourceManager.GetString("GerberIncludeDrillToolLabel", resourceCulture);
            }
        }
        
        public static string GerberIncludeMarkToolLabel {
            get {
                return ResourceManager.GetString("GerberIncludeMarkToolLabel", resourceCulture);
            }
        }
        
        public static string GerberMillimeterTenthsLabel {
            get {
                return ResourceManager.GetString("GerberMillimeterTenthsLabel", resourceCulture);
            }
        }
        
        public static string Grade {
            get {
                return ResourceManager.GetString("Grade", resourceCulture);
            }
        }
        
        public static string GradientOrigin {
            get {
                return ResourceManager.GetString("GradientOrigin", resourceCulture);
            }
        }
        
        public static string GradientStops {
            get {
                return ResourceManager.GetString("GradientStops", resourceCulture);
            }
        }
        
        public static string GradingLabel {
            get {
                return ResourceManager.GetString("GradingLabel", resourceCulture);
            }
        }
        
        public static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        public static string GridOptionsLabel {
            get {
                return ResourceManager.GetString("GridOptionsLabel", resourceCulture);
            }
        }
        
        public static string Grouped {
            get {
                return ResourceManager.GetString("Grouped", resourceCulture);
            }
        }
        
        public static string GroupNoLongerExists {
            get {
                return ResourceManager.GetString("GroupNoLongerExists", resourceCulture);
            }
        }
        
        public static string GroupTool {
            get {
                return ResourceManager.GetString("GroupTool", resourceCulture);
            }
        }
        
        public static string GroupToolDescription {
            get {
                return ResourceManager.GetString("GroupToolDescription", resourceCulture);
            }
        }
        
        public static string GroupToolUndoHeader {
            get {
                return ResourceManager.GetString("GroupToolUndoHeader", resourceCulture);
            }
        }
        
        public static string Guide {
            get {
                return ResourceManager.GetString("Guide", resourceCulture);
            }
        }
        
        public static string GuideOptions {
            get {
                return ResourceManager.GetString("GuideOptions", resourceCulture);
            }
        }
        
        public static string Guides {
            get {
                return ResourceManager.GetString("Guides", resourceCulture);
            }
        }
        
        public static string HalfRotation {
            get {
                return ResourceManager.GetString("HalfRotation", resourceCulture);
            }
        }
        
        public static string Handle {
            get {
                return ResourceManager.GetString("Handle", resourceCulture);
            }
        }
        
        public static string HardCorners {
            get {
                return ResourceManager.GetString("HardCorners", resourceCulture);
            }
        }
        
        public static string HardwarePart {
            get {
                return ResourceManager.GetString("HardwarePart", resourceCulture);
            }
        }
        
        public static string HasCell {
            get {
                return ResourceManager.GetString("HasCell", resourceCulture);
            }
        }
        
        public static string HColonLabel {
            get {
                return ResourceManager.GetString("HColonLabel", resourceCulture);
            }
        }
        
        public static string HeightColonLabel {
            get {
                return ResourceManager.GetString("HeightColonLabel", resourceCulture);
            }
        }
        
        public static string HeightLabel {
            get {
                return ResourceManager.GetString("HeightLabel", resourceCulture);
            }
        }
        
        public static string HeightLetterWithColon {
            get {
                return ResourceManager.GetString("HeightLetterWithColon", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HelpContentControlFooterNewTab {
            get {
                return ResourceManager.GetString("HelpContentControlFooterNewTab", resourceCulture);
            }
        }
        
        public static string HelpContentControlFooterPreventChange {
            get {
                return ResourceManager.GetString("HelpContentControlFooterPreventChange", resourceCulture);
            }
        }
        
        public static string HelpManual {
            get {
                return ResourceManager.GetString("HelpManual", resourceCulture);
            }
        }
        
        public static string Hide {
            get {
                return ResourceManager.GetString("Hide", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string HitTestTicks {
            get {
                return ResourceManager.GetString("HitTestTicks", resourceCulture);
            }
        }
        
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        public static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }
        
        public static string HorizontallyStacked {
            get {
                return ResourceManager.GetString("HorizontallyStacked", resourceCulture);
            }
        }
        
        public static string HotkeyA {
            get {
                return ResourceManager.GetString("HotkeyA", resourceCulture);
            }
        }
        
        public static string HotkeyD {
            get {
                return ResourceManager.GetString("HotkeyD", resourceCulture);
            }
        }
        
        public static string HotKeyLabel {
            get {
                return ResourceManager.GetString("HotKeyLabel", resourceCulture);
            }
        }
        
        public static string HotkeyROrP {
            get {
                return ResourceManager.GetString("HotkeyROrP", resourceCulture);
            }
        }
        
        public static string Hue {
            get {
                return ResourceManager.GetString("Hue", resourceCulture);
            }
        }
        
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        public static string IconRevisions {
            get {
                return ResourceManager.GetString("IconRevisions", resourceCulture);
            }
        }
        
        public static string Icons {
            get {
                return ResourceManager.GetString("Icons", resourceCulture);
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
        
        public static string ImageOptions {
            get {
                return ResourceManager.GetString("ImageOptions", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string ImportError {
            get {
                return ResourceManager.GetString("ImportError", resourceCulture);
            }
        }
        
        public static string ImportSettings {
            get {
                return ResourceManager.GetString("ImportSettings", resourceCulture);
            }
        }
        
        public static string InCell {
            get {
                return ResourceManager.GetString("InCell", resourceCulture);
            }
        }
        
        public static string Inches {
            get {
                return ResourceManager.GetString("Inches", resourceCulture);
            }
        }
        
        public static string InchesLabel {
            get {
                return ResourceManager.GetString("InchesLabel", resourceCulture);
            }
        }
        
        public static string InchesPerSecondLabel {
            get {
                return ResourceManager.GetString("InchesPerSecondLabel", resourceCulture);
            }
        }
    }
}
