namespace Quaneren.Presentation.Core.Properties {
    using System;
    
    
    public partial class Resources {
        
        public static string ChangedLineEndUndoHeader {
            get {
                return ResourceManager.GetString("ChangedLineEndUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedLineLengthUndoHeader {
            get {
                return ResourceManager.GetString("ChangedLineLengthUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedLineProperties {
            get {
                return ResourceManager.GetString("ChangedLineProperties", resourceCulture);
            }
        }
        
        public static string ChangedLineSeamUndoHeader {
            get {
                return ResourceManager.GetString("ChangedLineSeamUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedLineStartUndoHeader {
            get {
                return ResourceManager.GetString("ChangedLineStartUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedNotchSeamUndoHeader {
            get {
                return ResourceManager.GetString("ChangedNotchSeamUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedOffsetOfArcUndoHeader {
            get {
                return ResourceManager.GetString("ChangedOffsetOfArcUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedOriginUndoHeader {
            get {
                return ResourceManager.GetString("ChangedOriginUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedPlotOrderUndoHeader {
            get {
                return ResourceManager.GetString("ChangedPlotOrderUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedPointProperties {
            get {
                return ResourceManager.GetString("ChangedPointProperties", resourceCulture);
            }
        }
        
        public static string ChangedPolylineAngleUndoHeader {
            get {
                return ResourceManager.GetString("ChangedPolylineAngleUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedPolylineLengthUndoHeader {
            get {
                return ResourceManager.GetString("ChangedPolylineLengthUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedPolylinePointUndoHeader {
            get {
                return ResourceManager.GetString("ChangedPolylinePointUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedPolylineSeamUndoHeader {
            get {
                return ResourceManager.GetString("ChangedPolylineSeamUndoHeader", resourceCulture);
            }
        }

        public static string ChangedRectangleHeightUndoHeader {
            get {
                return ResourceManager.GetString("ChangedRectangleHeightUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedRectangleRotationUndoHeader {
            get {
                return ResourceManager.GetString("ChangedRectangleRotationUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedRectangleSeamUndoHeader {
            get {
                return ResourceManager.GetString("ChangedRectangleSeamUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedRectangleStartUndoHeader {
            get {
                return ResourceManager.GetString("ChangedRectangleStartUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedRectangleWidthUndoHeader {
            get {
                return ResourceManager.GetString("ChangedRectangleWidthUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedSplineSeamUndoHeader {
            get {
                return ResourceManager.GetString("ChangedSplineSeamUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedTextAngleUndoHeader {
            get {
                return ResourceManager.GetString("ChangedTextAngleUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedTextCenterUndoHeader {
            get {
                return ResourceManager.GetString("ChangedTextCenterUndoHeader", resourceCulture);
            }
        }

        public static string ChangedTextHeightUndoHeader {
            get {
                return ResourceManager.GetString("ChangedTextHeightUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangedTextTextUndoHeader {
            get {
                return ResourceManager.GetString("ChangedTextTextUndoHeader", resourceCulture);
            }
        }
        
        public static string ChangeFolder {
            get {
                return ResourceManager.GetString("ChangeFolder", resourceCulture);
            }
        }
        
        public static string ChangeLayer {
            get {
                return ResourceManager.GetString("ChangeLayer", resourceCulture);
            }
        }
        
        public static string ChangeOriginTool {
            get {
                return ResourceManager.GetString("ChangeOriginTool", resourceCulture);
            }
        }
        
        public static string ChangeOriginToolDescription {
            get {
                return ResourceManager.GetString("ChangeOriginToolDescription", resourceCulture);
            }
        }
        
        public static string ChangePerimeterType {
            get {
                return ResourceManager.GetString("ChangePerimeterType", resourceCulture);
            }
        }
        
        public static string ChangePerimeterTypeUndoDescription {
            get {
                return ResourceManager.GetString("ChangePerimeterTypeUndoDescription", resourceCulture);
            }
        }
        
        public static string ChangePerimeterTypeUndoTitle {
            get {
                return ResourceManager.GetString("ChangePerimeterTypeUndoTitle", resourceCulture);
            }
        }
        
        public static string ChangePolyLinesToSplines {
            get {
                return ResourceManager.GetString("ChangePolyLinesToSplines", resourceCulture);
            }
        }
        
        public static string ChangeScale {
            get {
                return ResourceManager.GetString("ChangeScale", resourceCulture);
            }
        }
        
        public static string ChangeScaling {
            get {
                return ResourceManager.GetString("ChangeScaling", resourceCulture);
            }
        }
        
        public static string Check {
            get {
                return ResourceManager.GetString("Check", resourceCulture);
            }
        }
        
        public static string ChmViewerRequired {
            get {
                return ResourceManager.GetString("ChmViewerRequired", resourceCulture);
            }
        }
        
        public static string Chord {
            get {
                return ResourceManager.GetString("Chord", resourceCulture);
            }
        }
        
        public static string Circle {
            get {
                return ResourceManager.GetString("Circle", resourceCulture);
            }
        }
        
        public static string CircleCoordinatesLabel {
            get {
                return ResourceManager.GetString("CircleCoordinatesLabel", resourceCulture);
            }
        }
        
        public static string CircleCreationTool {
            get {
                return ResourceManager.GetString("CircleCreationTool", resourceCulture);
            }
        }
        
        public static string CircleCreationToolDescription {
            get {
                return ResourceManager.GetString("CircleCreationToolDescription", resourceCulture);
            }
        }
        
        public static string CirclePropertiesLabel {
            get {
                return ResourceManager.GetString("CirclePropertiesLabel", resourceCulture);
            }
        }
        
        public static string CirclesToPoints {
            get {
                return ResourceManager.GetString("CirclesToPoints", resourceCulture);
            }
        }
        
        public static string CircleToPointElementsUndoHeader {
            get {
                return ResourceManager.GetString("CircleToPointElementsUndoHeader", resourceCulture);
            }
        }
        
        public static string CircleToPointLabel {
            get {
                return ResourceManager.GetString("CircleToPointLabel", resourceCulture);
            }
        }
        
        public static string CircleToPointOptions {
            get {
                return ResourceManager.GetString("CircleToPointOptions", resourceCulture);
            }
        }
        
        public static string CircleToPointSettings {
            get {
                return ResourceManager.GetString("CircleToPointSettings", resourceCulture);
            }
        }
        
        public static string CircleToPointTool {
            get {
                return ResourceManager.GetString("CircleToPointTool", resourceCulture);
            }
        }
        
        public static string CircleToPointToolDescription {
            get {
                return ResourceManager.GetString("CircleToPointToolDescription", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClearAlignmentTool {
            get {
                return ResourceManager.GetString("ClearAlignmentTool", resourceCulture);
            }
        }
        
        public static string ClearAlignmentToolDescription {
            get {
                return ResourceManager.GetString("ClearAlignmentToolDescription", resourceCulture);
            }
        }
        
        public static string ClearAlignmentUndoHeader {
            get {
                return ResourceManager.GetString("ClearAlignmentUndoHeader", resourceCulture);
            }
        }
        
        public static string ClearFiducial {
            get {
                return ResourceManager.GetString("ClearFiducial", resourceCulture);
            }
        }
        
        public static string ClearOriginals {
            get {
                return ResourceManager.GetString("ClearOriginals", resourceCulture);
            }
        }
        
        public static string ClickToAlign {
            get {
                return ResourceManager.GetString("ClickToAlign", resourceCulture);
            }
        }
        
        public static string ClickToSelectCenter {
            get {
                return ResourceManager.GetString("ClickToSelectCenter", resourceCulture);
            }
        }
        
        public static string ClipboardAccessDenied {
            get {
                return ResourceManager.GetString("ClipboardAccessDenied", resourceCulture);
            }
        }
        
        public static string ClipboardCutElementsUndoHeader {
            get {
                return ResourceManager.GetString("ClipboardCutElementsUndoHeader", resourceCulture);
            }
        }
        
        public static string ClipboardPasteElementsUndoHeader {
            get {
                return ResourceManager.GetString("ClipboardPasteElementsUndoHeader", resourceCulture);
            }
        }
        
        public static string Clockwise {
            get {
                return ResourceManager.GetString("Clockwise", resourceCulture);
            }
        }
        
        public static string CloseAll {
            get {
                return ResourceManager.GetString("CloseAll", resourceCulture);
            }
        }
        
        public static string CloseAllDocuments {
            get {
                return ResourceManager.GetString("CloseAllDocuments", resourceCulture);
            }
        }
        
        public static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        public static string CloseLabel {
            get {
                return ResourceManager.GetString("CloseLabel", resourceCulture);
            }
        }

        public static string CloseTool {
            get {
                return ResourceManager.GetString("CloseTool", resourceCulture);
            }
        }
        
        public static string CloseToolDescription {
            get {
                return ResourceManager.GetString("CloseToolDescription", resourceCulture);
            }
        }
        
        public static string CloseToolLabel {
            get {
                return ResourceManager.GetString("CloseToolLabel", resourceCulture);
            }
        }
        
        public static string CloseToolUndoHeader {
            get {
                return ResourceManager.GetString("CloseToolUndoHeader", resourceCulture);
            }
        }
        
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        public static string ColorInterpolation {
            get {
                return ResourceManager.GetString("ColorInterpolation", resourceCulture);
            }
        }
        
        public static string Colors {
            get {
                return ResourceManager.GetString("Colors", resourceCulture);
            }
        }
        
        public static string Column1 {
            get {
                return ResourceManager.GetString("Column1", resourceCulture);
            }
        }
        
        public static string Column2 {
            get {
                return ResourceManager.GetString("Column2", resourceCulture);
            }
        }
        
        public static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }
        
        public static string ColumnsColonLabel {
            get {
                return ResourceManager.GetString("ColumnsColonLabel", resourceCulture);
            }
        }
        
        public static string ColumnsLabel {
            get {
                return ResourceManager.GetString("ColumnsLabel", resourceCulture);
            }
        }
        
        public static string Combine {
            get {
                return ResourceManager.GetString("Combine", resourceCulture);
            }
        }
        
        public static string CombineOptions {
            get {
                return ResourceManager.GetString("CombineOptions", resourceCulture);
            }
        }
        
        public static string Common {
            get {
                return ResourceManager.GetString("Common", resourceCulture);
            }
        }
        
        public static string ComparisonExact {
            get {
                return ResourceManager.GetString("ComparisonExact", resourceCulture);
            }
        }
        
        public static string ComparisonGreaterThan {
            get {
                return ResourceManager.GetString("ComparisonGreaterThan", resourceCulture);
            }
        }
        
        public static string ComparisonLessThan {
            get {
                return ResourceManager.GetString("ComparisonLessThan", resourceCulture);
            }
        }
        
        public static string CompletionOptionsLabel {
            get {
                return ResourceManager.GetString("CompletionOptionsLabel", resourceCulture);
            }
        }
        
        public static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        
        public static string Configurations {
            get {
                return ResourceManager.GetString("Configurations", resourceCulture);
            }
        }
        
        public static string Conics {
            get {
                return ResourceManager.GetString("Conics", resourceCulture);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        public static string ConnectingNSecondsLeft {
            get {
                return ResourceManager.GetString("ConnectingNSecondsLeft", resourceCulture);
            }
        }
        
        public static string ConnectToMaterialLibraryDescription {
            get {
                return ResourceManager.GetString("ConnectToMaterialLibraryDescription", resourceCulture);
            }
        }
        
        public static string Container {
            get {
                return ResourceManager.GetString("Container", resourceCulture);
            }
        }
        
        public static string ContentArea {
            get {
                return ResourceManager.GetString("ContentArea", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }

        public static string ContinueLoadingOtherProjects {
            get {
                return ResourceManager.GetString("ContinueLoadingOtherProjects", resourceCulture);
            }
        }
        
        public static string Continuous {
            get {
                return ResourceManager.GetString("Continuous", resourceCulture);
            }
        }
        
        public static string ControlPoints {
            get {
                return ResourceManager.GetString("ControlPoints", resourceCulture);
            }
        }
        
        public static string Conversion {
            get {
                return ResourceManager.GetString("Conversion", resourceCulture);
            }
        }
        
        public static string ConversionOptions {
            get {
                return ResourceManager.GetString("ConversionOptions", resourceCulture);
            }
        }
        
        public static string Convert {
            get {
                return ResourceManager.GetString("Convert", resourceCulture);
            }
        }
        
        public static string ConvertAnchorsToElements {
            get {
                return ResourceManager.GetString("ConvertAnchorsToElements", resourceCulture);
            }
        }
        
        public static string ConvertArcsToCurves {
            get {
                return ResourceManager.GetString("ConvertArcsToCurves", resourceCulture);
            }
        }
        
        public static string ConvertCrossesToPointsLabel {
            get {
                return ResourceManager.GetString("ConvertCrossesToPointsLabel", resourceCulture);
            }
        }
        
        public static string Converter {
            get {
                return ResourceManager.GetString("Converter", resourceCulture);
            }
        }
        
        public static string ConvertPolylinesTo {
            get {
                return ResourceManager.GetString("ConvertPolylinesTo", resourceCulture);
            }
        }
        
        public static string ConvertSeamToElements {
            get {
                return ResourceManager.GetString("ConvertSeamToElements", resourceCulture);
            }
        }
        
        public static string ConvertTo {
            get {
                return ResourceManager.GetString("ConvertTo", resourceCulture);
            }
        }
        
        public static string ConvertToElements {
            get {
                return ResourceManager.GetString("ConvertToElements", resourceCulture);
            }
        }
        
        public static string ConvertToPoint {
            get {
                return ResourceManager.GetString("ConvertToPoint", resourceCulture);
            }
        }
        
        public static string ConvertToPolyCommand {
            get {
                return ResourceManager.GetString("ConvertToPolyCommand", resourceCulture);
            }
        }
        
        public static string ConvertToPolyCommandDescription {
            get {
                return ResourceManager.GetString("ConvertToPolyCommandDescription", resourceCulture);
            }
        }
        
        public static string ConvertToPolyUndoHeader {
            get {
                return ResourceManager.GetString("ConvertToPolyUndoHeader", resourceCulture);
            }
        }
        
        public static string ConvertToSplineCommand {
            get {
                return ResourceManager.GetString("ConvertToSplineCommand", resourceCulture);
            }
        }
        
        public static string ConvertToSplineCommandDescription {
            get {
                return ResourceManager.GetString("ConvertToSplineCommandDescription", resourceCulture);
            }
        }
        
        public static string ConvertToSplineUndoHeader {
            get {
                return ResourceManager.GetString("ConvertToSplineUndoHeader", resourceCulture);
            }
        }
        
        public static string CoordinateMode {
            get {
                return ResourceManager.GetString("CoordinateMode", resourceCulture);
            }
        }
        
        public static string Copies {
            get {
                return ResourceManager.GetString("Copies", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyAndPlaceConfirm {
            get {
                return ResourceManager.GetString("CopyAndPlaceConfirm", resourceCulture);
            }
        }
        
        public static string CopyAndPlaceLabel {
            get {
                return ResourceManager.GetString("CopyAndPlaceLabel", resourceCulture);
            }
        }
        
        public static string CopyAndPlaceTool {
            get {
                return ResourceManager.GetString("CopyAndPlaceTool", resourceCulture);
            }
        }
        
        public static string CopyAndPlaceToolDescription {
            get {
                return ResourceManager.GetString("CopyAndPlaceToolDescription", resourceCulture);
            }
        }
        
        public static string CopyAndPlaceUndoHeader {
            get {
                return ResourceManager.GetString("CopyAndPlaceUndoHeader", resourceCulture);
            }
        }
        
        public static string CopyOffsetLabel {
            get {
                return ResourceManager.GetString("CopyOffsetLabel", resourceCulture);
            }
        }
        
        public static string CopyOffsetTool {
            get {
                return ResourceManager.GetString("CopyOffsetTool", resourceCulture);
            }
        }
        
        public static string CopyOffsetToolDescription {
            get {
                return ResourceManager.GetString("CopyOffsetToolDescription", resourceCulture);
            }
        }
        
        public static string CopyOffsetUndoHeader {
            get {
                return ResourceManager.GetString("CopyOffsetUndoHeader", resourceCulture);
            }
        }
        
        public static string CopyOptions {
            get {
                return ResourceManager.GetString("CopyOptions", resourceCulture);
            }
        }

        public static string CornerAngle {
            get {
                return ResourceManager.GetString("CornerAngle", resourceCulture);
            }
        }

        public static string CornerRadius {
            get {
                return ResourceManager.GetString("CornerRadius", resourceCulture);
            }
        }

        public static string Cost {
            get {
                return ResourceManager.GetString("Cost", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        public static string CounterClockwise {
            get {
                return ResourceManager.GetString("CounterClockwise", resourceCulture);
            }
        }
        
        public static string CountLabel {
            get {
                return ResourceManager.GetString("CountLabel", resourceCulture);
            }
        }

        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        public static string CreateAnchor {
            get {
                return ResourceManager.GetString("CreateAnchor", resourceCulture);
            }
        }
        
        public static string CreateAsElements {
            get {
                return ResourceManager.GetString("CreateAsElements", resourceCulture);
            }
        }
        
        public static string CreatedArcElement {
            get {
                return ResourceManager.GetString("CreatedArcElement", resourceCulture);
            }
        }
        
        public static string CreatedBarcodeElement {
            get {
                return ResourceManager.GetString("CreatedBarcodeElement", resourceCulture);
            }
        }
        
        public static string CreatedBezierElement {
            get {
                return ResourceManager.GetString("CreatedBezierElement", resourceCulture);
            }
        }
        
        public static string CreatedCircleElement {
            get {
                return ResourceManager.GetString("CreatedCircleElement", resourceCulture);
            }
        }
        
        public static string CreatedEllipseElement {
            get {
                return ResourceManager.GetString("CreatedEllipseElement", resourceCulture);
            }
        }
        
        public static string CreateDiagnosticFile {
            get {
                return ResourceManager.GetString("CreateDiagnosticFile", resourceCulture);
            }
        }
        
        public static string CreatedLineElement {
            get {
                return ResourceManager.GetString("CreatedLineElement", resourceCulture);
            }
        }
        
        public static string CreatedPointElement {
            get {
                return ResourceManager.GetString("CreatedPointElement", resourceCulture);
            }
        }
        
        public static string CreatedPolygonElement {
            get {
                return ResourceManager.GetString("CreatedPolygonElement", resourceCulture);
            }
        }
        
        public static string CreatedPolylineElement {
            get {
                return ResourceManager.GetString("CreatedPolylineElement", resourceCulture);
            }
        }
        
        public static string CreatedRectangleElement {
            get {
                return ResourceManager.GetString("CreatedRectangleElement", resourceCulture);
            }
        }
        
        public static string CreatedSplineElement {
            get {
                return ResourceManager.GetString("CreatedSplineElement", resourceCulture);
            }
        }
        
        public static string CreateGroupLabel {
            get {
                return ResourceManager.GetString("CreateGroupLabel", resourceCulture);
            }
        }
        
        public static string CreateNew {
            get {
                return ResourceManager.GetString("CreateNew", resourceCulture);
            }
        }
        
        public static string CreateNotchesLabel {
            get {
                return ResourceManager.GetString("CreateNotchesLabel", resourceCulture);
            }
        }
        
        public static string CreateOptionsLabel {
            get {
                return ResourceManager.GetString("CreateOptionsLabel", resourceCulture);
            }
        }
        
        public static string CreateTextElement {
            get {
                return ResourceManager.GetString("CreateTextElement", resourceCulture);
            }
        }
        
        public static string CreateTextElementFromPatternName {
            get {
                return ResourceManager.GetString("CreateTextElementFromPatternName", resourceCulture);
            }
        }
        
        public static string CrossesToPoints {
            get {
                return ResourceManager.GetString("CrossesToPoints", resourceCulture);
            }
        }
        
        public static string CrossToolToolTip {
            get {
                return ResourceManager.GetString("CrossToolToolTip", resourceCulture);
            }
        }
        
        public static string CurrentLabel {
            get {
                return ResourceManager.GetString("CurrentLabel", resourceCulture);
            }
        }
        
        public static string CurrentlyLoadingFile {
            get {
                return ResourceManager.GetString("CurrentlyLoadingFile", resourceCulture);
            }
        }
        
        public static string CurrentScaling {
            get {
                return ResourceManager.GetString("CurrentScaling", resourceCulture);
            }
        }
        
        public static string Curves {
            get {
                return ResourceManager.GetString("Curves", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string CustomerServiceAndSupport {
            get {
                return ResourceManager.GetString("CustomerServiceAndSupport", resourceCulture);
            }
        }
        
        public static string CustomOffset {
            get {
                return ResourceManager.GetString("CustomOffset", resourceCulture);
            }
        }
        
        public static string CustomOptimization {
            get {
                return ResourceManager.GetString("CustomOptimization", resourceCulture);
            }
        }
        
        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        public static string Cut1 {
            get {
                return ResourceManager.GetString("Cut1", resourceCulture);
            }
        }
        
        public static string Cut2 {
            get {
                return ResourceManager.GetString("Cut2", resourceCulture);
            }
        }
        
        public static string CuttingSpeedOptimizationProperties {
            get {
                return ResourceManager.GetString("CuttingSpeedOptimizationProperties", resourceCulture);
            }
        }
        
        public static string D {
            get {
                return ResourceManager.GetString("D", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string Defaulted {
            get {
                return ResourceManager.GetString("Defaulted", resourceCulture);
            }
        }
        
        public static string Defaults {
            get {
                return ResourceManager.GetString("Defaults", resourceCulture);
            }
        }
        
        public static string DefaultSpacingLabel {
            get {
                return ResourceManager.GetString("DefaultSpacingLabel", resourceCulture);
            }
        }
        
        public static string DefaultTool {
            get {
                return ResourceManager.GetString("DefaultTool", resourceCulture);
            }
        }
        
        public static string Degrees {
            get {
                return ResourceManager.GetString("Degrees", resourceCulture);
            }
        }
        
        public static string DegreesSymbol {
            get {
                return ResourceManager.GetString("DegreesSymbol", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Delta {
            get {
                return ResourceManager.GetString("Delta", resourceCulture);
            }
        }
        
        public static string DeltaFirstLetter {
            get {
                return ResourceManager.GetString("DeltaFirstLetter", resourceCulture);
            }
        }
        
        public static string DeltaLabel {
            get {
                return ResourceManager.GetString("DeltaLabel", resourceCulture);
            }
        }
        
        public static string DeltaRemainingLetters {
            get {
                return ResourceManager.GetString("DeltaRemainingLetters", resourceCulture);
            }
        }
        
        public static string DeltaXLabel {
            get {
                return ResourceManager.GetString("DeltaXLabel", resourceCulture);
            }
        }
        
        public static string DeltaXWithColon {
            get {
                return ResourceManager.GetString("DeltaXWithColon", resourceCulture);
            }
        }
        
        public static string DeltaYLabel {
            get {
                return ResourceManager.GetString("DeltaYLabel", resourceCulture);
            }
        }
        
        public static string DeltaYWithColon {
            get {
                return ResourceManager.GetString("DeltaYWithColon", resourceCulture);
            }
        }
        
        public static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }
        
        public static string Depth {
            get {
                return ResourceManager.GetString("Depth", resourceCulture);
            }
        }
        
        public static string DepthLabel {
            get {
                return ResourceManager.GetString("DepthLabel", resourceCulture);
            }
        }
        
        public static string DerivativeXWithColon {
            get {
                return ResourceManager.GetString("DerivativeXWithColon", resourceCulture);
            }
        }
        
        public static string DerivativeYWithColon {
            get {
                return ResourceManager.GetString("DerivativeYWithColon", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DeselectAll {
            get {
                return ResourceManager.GetString("DeselectAll", resourceCulture);
            }
        }
        
        public static string DeselectAllElementsReportDescription {
            get {
                return ResourceManager.GetString("DeselectAllElementsReportDescription", resourceCulture);
            }
        }
        
        public static string DeselectAllElementsReportTitle {
            get {
                return ResourceManager.GetString("DeselectAllElementsReportTitle", resourceCulture);
            }
        }
        
        public static string DeselectAllPatternsReportDescription {
            get {
                return ResourceManager.GetString("DeselectAllPatternsReportDescription", resourceCulture);
            }
        }
        
        public static string DeselectAllPatternsReportTitle {
            get {
                return ResourceManager.GetString("DeselectAllPatternsReportTitle", resourceCulture);
            }
        }
        
        public static string DesignatorLabel {
            get {
                return ResourceManager.GetString("DesignatorLabel", resourceCulture);
            }
        }
        
        public static string DesignatorToolTip {
            get {
                return ResourceManager.GetString("DesignatorToolTip", resourceCulture);
            }
        }
        
        public static string DesiredQuotaMet {
            get {
                return ResourceManager.GetString("DesiredQuotaMet", resourceCulture);
            }
        }
        
        public static string DesiredQuotaReached {
            get {
                return ResourceManager.GetString("DesiredQuotaReached", resourceCulture);
            }
        }
        
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        public static string Detect {
            get {
                return ResourceManager.GetString("Detect", resourceCulture);
            }
        }
        
        public static string DetectJunctions {
            get {
                return ResourceManager.GetString("DetectJunctions", resourceCulture);
            }
        }
        
        public static string Deviation {
            get {
                return ResourceManager.GetString("Deviation", resourceCulture);
            }
        }
        
        public static string DiagnosticFileCreation {
            get {
                return ResourceManager.GetString("DiagnosticFileCreation", resourceCulture);
            }
        }
        
        public static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        public static string DiameterLabel {
            get {
                return ResourceManager.GetString("DiameterLabel", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        public static string DisabledAndReadonly {
            get {
                return ResourceManager.GetString("DisabledAndReadonly", resourceCulture);
            }
        }
        
        public static string DisabledChecked {
            get {
                return ResourceManager.GetString("DisabledChecked", resourceCulture);
            }
        }
        
        public static string DisableUnsearchableEntityTypes {
            get {
                return ResourceManager.GetString("DisableUnsearchableEntityTypes", resourceCulture);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        public static string DisconnectFromMaterialLibraryDescription {
            get {
                return ResourceManager.GetString("DisconnectFromMaterialLibraryDescription", resourceCulture);
            }
        }
        
        public static string DiscoverMaterialLibraryDescription {
            get {
                return ResourceManager.GetString("DiscoverMaterialLibraryDescription", resourceCulture);
            }
        }
        
        public static string DiscreteLabel {
            get {
                return ResourceManager.GetString("DiscreteLabel", resourceCulture);
            }
        }
        
        public static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string DistanceApart {
            get {
                return ResourceManager.GetString("DistanceApart", resourceCulture);
            }
        }
        
        public static string DistanceAsLabel {
            get {
                return ResourceManager.GetString("DistanceAsLabel", resourceCulture);
            }
        }
        
        public static string DistanceFromEnd {
            get {
                return ResourceManager.GetString("DistanceFromEnd", resourceCulture);
            }
        }
        
        public static string DistanceFromStart {
            get {
                return ResourceManager.GetString("DistanceFromStart", resourceCulture);
            }
        }
        
        public static string DistanceFromStartMidEndLabel {
            get {
                return ResourceManager.GetString("DistanceFromStartMidEndLabel", resourceCulture);
            }
        }
        
        public static string DistanceGuideTool {
            get {
                return ResourceManager.GetString("DistanceGuideTool", resourceCulture);
            }
        }
        
        public static string DistanceGuideToolDescription {
            get {
                return ResourceManager.GetString("DistanceGuideToolDescription", resourceCulture);
            }
        }
        
        public static string DistanceLabel {
            get {
                return ResourceManager.GetString("DistanceLabel", resourceCulture);
            }
        }
        
        public static string DistanceNearestNeighbor {
            get {
                return ResourceManager.GetString("DistanceNearestNeighbor", resourceCulture);
            }
        }
        
        public static string DistanceOptions {
            get {
                return ResourceManager.GetString("DistanceOptions", resourceCulture);
            }
        }
        
        public static string DistanceToMidPointLabel {
            get {
                return ResourceManager.GetString("DistanceToMidPointLabel", resourceCulture);
            }
        }
        
        public static string DNDD {
            get {
                return ResourceManager.GetString("DNDD", resourceCulture);
            }
        }
        
        public static string Document {
            get {
                return ResourceManager.GetString("Document", resourceCulture);
            }
        }
        
        public static string DoNotRemove {
            get {
                return ResourceManager.GetString("DoNotRemove", resourceCulture);
            }
        }
        
        public static string DoNotShowAgain {
            get {
                return ResourceManager.GetString("DoNotShowAgain", resourceCulture);
            }
        }
        
        public static string DontSave {
            get {
                return ResourceManager.GetString("DontSave", resourceCulture);
            }
        }
        
        public static string DontSaveDescription {
            get {
                return ResourceManager.GetString("DontSaveDescription", resourceCulture);
            }
        }
    }
}
