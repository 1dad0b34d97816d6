namespace Quaneren.Presentation.Core.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
		
		public static string NumberOfPatterns {
			get {
				return ResourceManager.GetString("NumberOfPatterns", resourceCulture);
			}
		}
		
		public static string NumberOfRectangles {
			get {
				return ResourceManager.GetString("NumberOfRectangles", resourceCulture);
			}
		}
		
		public static string NumberOfRenderDescriptions {
			get {
				return ResourceManager.GetString("NumberOfRenderDescriptions", resourceCulture);
			}
		}
		
		public static string Of {
			get {
				return ResourceManager.GetString("Of", resourceCulture);
			}
		}
		
		public static string OfCells {
			get {
				return ResourceManager.GetString("OfCells", resourceCulture);
			}
		}
		
		public static string OfColumns {
			get {
				return ResourceManager.GetString("OfColumns", resourceCulture);
			}
		}
		
		public static string Off {
			get {
				return ResourceManager.GetString("Off", resourceCulture);
			}
		}
		
		public static string Offset {
			get {
				return ResourceManager.GetString("Offset", resourceCulture);
			}
		}
		
		public static string OffsetLabel {
			get {
				return ResourceManager.GetString("OffsetLabel", resourceCulture);
			}
		}
		
		public static string OffsetOverride {
			get {
				return ResourceManager.GetString("OffsetOverride", resourceCulture);
			}
		}
		
		public static string OffsetPreset {
			get {
				return ResourceManager.GetString("OffsetPreset", resourceCulture);
			}
		}
		
		public static string OffsetPresets {
			get {
				return ResourceManager.GetString("OffsetPresets", resourceCulture);
			}
		}
		
		public static string OfRows {
			get {
				return ResourceManager.GetString("OfRows", resourceCulture);
			}
		}
		
		public static string Ok {
			get {
				return ResourceManager.GetString("Ok", resourceCulture);
			}
		}
		
		public static string OkLabel {
			get {
				return ResourceManager.GetString("OkLabel", resourceCulture);
			}
		}
		
		public static string OldIcon {
			get {
				return ResourceManager.GetString("OldIcon", resourceCulture);
			}
		}
		
		public static string OldResource {
			get {
				return ResourceManager.GetString("OldResource", resourceCulture);
			}
		}
		
		public static string OldType {
			get {
				return ResourceManager.GetString("OldType", resourceCulture);
			}
		}
		
		public static string On {
			get {
				return ResourceManager.GetString("On", resourceCulture);
			}
		}
		
		public static string Opacity {
			get {
				return ResourceManager.GetString("Opacity", resourceCulture);
			}
		}
		
		public static string Open {
			get {
				return ResourceManager.GetString("Open", resourceCulture);
			}
		}
		
		public static string OpenAutoSaveProjectDescription {
			get {
				return ResourceManager.GetString("OpenAutoSaveProjectDescription", resourceCulture);
			}
		}
		
		public static string OpenAutoSaveProjectHeader {
			get {
				return ResourceManager.GetString("OpenAutoSaveProjectHeader", resourceCulture);
			}
		}
		
		public static string OpenChmManualDescription {
			get {
				return ResourceManager.GetString("OpenChmManualDescription", resourceCulture);
			}
		}
		
		public static string OpenFolder {
			get {
				return ResourceManager.GetString("OpenFolder", resourceCulture);
			}
		}
		
		public static string OpenHelpInTab {
			get {
				return ResourceManager.GetString("OpenHelpInTab", resourceCulture);
			}
		}
		
		public static string OpenPartLibrary {
			get {
				return ResourceManager.GetString("OpenPartLibrary", resourceCulture);
			}
		}
		
		public static string OpenProject {
			get {
				return ResourceManager.GetString("OpenProject", resourceCulture);
			}
		}
		
		public static string OpenTool {
			get {
				return ResourceManager.GetString("OpenTool", resourceCulture);
			}
		}
		
		public static string OpenToolDescription {
			get {
				return ResourceManager.GetString("OpenToolDescription", resourceCulture);
			}
		}
		
		public static string OpenToolUndoHeader {
			get {
				return ResourceManager.GetString("OpenToolUndoHeader", resourceCulture);
			}
		}
		
		public static string OperationCancelled {
			get {
				return ResourceManager.GetString("OperationCancelled", resourceCulture);
			}
		}
		
		public static string OptimizeElementsReportDescription {
			get {
				return ResourceManager.GetString("OptimizeElementsReportDescription", resourceCulture);
			}
		}
		
		public static string OptimizeElementsReportTitle {
			get {
				return ResourceManager.GetString("OptimizeElementsReportTitle", resourceCulture);
			}
		}
		
		public static string OptimizePatternErrorMessage {
			get {
				return ResourceManager.GetString("OptimizePatternErrorMessage", resourceCulture);
			}
		}
		
		public static string OptimizePatternErrorTitle {
			get {
				return ResourceManager.GetString("OptimizePatternErrorTitle", resourceCulture);
			}
		}
		
		public static string Optimizing {
			get {
				return ResourceManager.GetString("Optimizing", resourceCulture);
			}
		}
		
		public static string OptimizingElements {
			get {
				return ResourceManager.GetString("OptimizingElements", resourceCulture);
			}
		}
		
		public static string Options {
			get {
				return ResourceManager.GetString("Options", resourceCulture);
			}
		}
		
		public static string OrderNumber {
			get {
				return ResourceManager.GetString("OrderNumber", resourceCulture);
			}
		}
		
		public static string Original {
			get {
				return ResourceManager.GetString("Original", resourceCulture);
			}
		}
		
		public static string OriginTool {
			get {
				return ResourceManager.GetString("OriginTool", resourceCulture);
			}
		}
		
		public static string OriginToolDescription {
			get {
				return ResourceManager.GetString("OriginToolDescription", resourceCulture);
			}
		}
		
		public static string Override {
			get {
				return ResourceManager.GetString("Override", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_AllowedElementType {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_AllowedElementType", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_Description {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_Description", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_OverrideSeam {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_OverrideSeam", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_PartNumber {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_PartNumber", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_SeamWidth {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_SeamWidth", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_Vendor {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_Vendor", resourceCulture);
			}
		}
		
		public static string PartBrowserItemToolTipView_VendorStockNumber {
			get {
				return ResourceManager.GetString("PartBrowserItemToolTipView_VendorStockNumber", resourceCulture);
			}
		}
		
		public static string PartNumber {
			get {
				return ResourceManager.GetString("PartNumber", resourceCulture);
			}
		}
		
		public static string PartOfPerimeter {
			get {
				return ResourceManager.GetString("PartOfPerimeter", resourceCulture);
			}
		}
		
		public static string Paste {
			get {
				return ResourceManager.GetString("Paste", resourceCulture);
			}
		}
		
		public static string Paths {
			get {
				return ResourceManager.GetString("Paths", resourceCulture);
			}
		}
		
		public static string PatternEditor {
			get {
				return ResourceManager.GetString("PatternEditor", resourceCulture);
			}
		}
		
		public static string PatternInformation {
			get {
				return ResourceManager.GetString("PatternInformation", resourceCulture);
			}
		}
		
		public static string PatternMaterialEnforce {
			get {
				return ResourceManager.GetString("PatternMaterialEnforce", resourceCulture);
			}
		}
		
		public static string PatternMaterialMismatch {
			get {
				return ResourceManager.GetString("PatternMaterialMismatch", resourceCulture);
			}
		}
		
		public static string PatternMaterialsDoNotMatch {
			get {
				return ResourceManager.GetString("PatternMaterialsDoNotMatch", resourceCulture);
			}
		}
		
		public static string PatternName {
			get {
				return ResourceManager.GetString("PatternName", resourceCulture);
			}
		}
		
		public static string PatternOptions {
			get {
				return ResourceManager.GetString("PatternOptions", resourceCulture);
			}
		}
		
		public static string PatternProperties {
			get {
				return ResourceManager.GetString("PatternProperties", resourceCulture);
			}
		}
		
		public static string PatternQuotaEnforce {
			get {
				return ResourceManager.GetString("PatternQuotaEnforce", resourceCulture);
			}
		}
		
		public static string Patterns {
			get {
				return ResourceManager.GetString("Patterns", resourceCulture);
			}
		}
		
		public static string PatternsCompleted {
			get {
				return ResourceManager.GetString("PatternsCompleted", resourceCulture);
			}
		}
		
		public static string Percent {
			get {
				return ResourceManager.GetString("Percent", resourceCulture);
			}
		}
		
		public static string Percentage {
			get {
				return ResourceManager.GetString("Percentage", resourceCulture);
			}
		}
		
		public static string PercentageLabel {
			get {
				return ResourceManager.GetString("PercentageLabel", resourceCulture);
			}
		}
		
		public static string PercentSymbol {
			get {
				return ResourceManager.GetString("PercentSymbol", resourceCulture);
			}
		}
		
		public static string Perimeter {
			get {
				return ResourceManager.GetString("Perimeter", resourceCulture);
			}
		}
		
		public static string PerimeterElement {
			get {
				return ResourceManager.GetString("PerimeterElement", resourceCulture);
			}
		}
		
		public static string PerimeterExclude {
			get {
				return ResourceManager.GetString("PerimeterExclude", resourceCulture);
			}
		}
		
		public static string PerimeterInformation {
			get {
				return ResourceManager.GetString("PerimeterInformation", resourceCulture);
			}
		}
		
		public static string PerimeterStartChangedUndoHeader {
			get {
				return ResourceManager.GetString("PerimeterStartChangedUndoHeader", resourceCulture);
			}
		}
		
		public static string PerimeterStrokeDashes {
			get {
				return ResourceManager.GetString("PerimeterStrokeDashes", resourceCulture);
			}
		}
		
		public static string Perpendicular {
			get {
				return ResourceManager.GetString("Perpendicular", resourceCulture);
			}
		}
		
		public static string PerpendicularityTolerance {
			get {
				return ResourceManager.GetString("PerpendicularityTolerance", resourceCulture);
			}
		}
		
		public static string PickTwoPoints {
			get {
				return ResourceManager.GetString("PickTwoPoints", resourceCulture);
			}
		}
		
		public static string PinHeader {
			get {
				return ResourceManager.GetString("PinHeader", resourceCulture);
			}
		}
		
		public static string PixelUnitInParentheses {
			get {
				return ResourceManager.GetString("PixelUnitInParentheses", resourceCulture);
			}
		}
		
		public static string Placement {
			get {
				return ResourceManager.GetString("Placement", resourceCulture);
			}
		}
		
		public static string PlacementLabel {
			get {
				return ResourceManager.GetString("PlacementLabel", resourceCulture);
			}
		}
		
		public static string Plot {
			get {
				return ResourceManager.GetString("Plot", resourceCulture);
			}
		}
		
		public static string PlotLongSplineMessage {
			get {
				return ResourceManager.GetString("PlotLongSplineMessage", resourceCulture);
			}
		}
		
		public static string PlotOrderCounter {
			get {
				return ResourceManager.GetString("PlotOrderCounter", resourceCulture);
			}
		}
		
		public static string PlotOrderTool {
			get {
				return ResourceManager.GetString("PlotOrderTool", resourceCulture);
			}
		}
		
		public static string PlotOrderToolDescription {
			get {
				return ResourceManager.GetString("PlotOrderToolDescription", resourceCulture);
			}
		}
		
		public static string PlotPriorities {
			get {
				return ResourceManager.GetString("PlotPriorities", resourceCulture);
			}
		}
		
		public static string PlotPriorityNumber {
			get {
				return ResourceManager.GetString("PlotPriorityNumber", resourceCulture);
			}
		}
		
		public static string PlotSetupToolDescription {
			get {
				return ResourceManager.GetString("PlotSetupToolDescription", resourceCulture);
			}
		}
		
		public static string PlotSetupToolName {
			get {
				return ResourceManager.GetString("PlotSetupToolName", resourceCulture);
			}
		}
		
		public static string Plotting {
			get {
				return ResourceManager.GetString("Plotting", resourceCulture);
			}
		}
		
		public static string PlottingTool {
			get {
				return ResourceManager.GetString("PlottingTool", resourceCulture);
			}
		}
		
		public static string Point {
			get {
				return ResourceManager.GetString("Point", resourceCulture);
			}
		}
		
		public static string PointAddedDescription {
			get {
				return ResourceManager.GetString("PointAddedDescription", resourceCulture);
			}
		}
		
		public static string PointAtDistanceLabel {
			get {
				return ResourceManager.GetString("PointAtDistanceLabel", resourceCulture);
			}
		}
		
		public static string PointAtDistanceTool {
			get {
				return ResourceManager.GetString("PointAtDistanceTool", resourceCulture);
			}
		}
		
		public static string PointAtDistanceToolDescription {
			get {
				return ResourceManager.GetString("PointAtDistanceToolDescription", resourceCulture);
			}
		}
		
		public static string PointAtDistanceUndoHeader {
			get {
				return ResourceManager.GetString("PointAtDistanceUndoHeader", resourceCulture);
			}
		}
		
		public static string PointCenterChangedUndoHeader {
			get {
				return ResourceManager.GetString("PointCenterChangedUndoHeader", resourceCulture);
			}
		}
		
		public static string PointCoordinates {
			get {
				return ResourceManager.GetString("PointCoordinates", resourceCulture);
			}
		}
		
		public static string PointCreationTool {
			get {
				return ResourceManager.GetString("PointCreationTool", resourceCulture);
			}
		}
		
		public static string PointCreationToolDescription {
			get {
				return ResourceManager.GetString("PointCreationToolDescription", resourceCulture);
			}
		}
		
		public static string PointElementOptions {
			get {
				return ResourceManager.GetString("PointElementOptions", resourceCulture);
			}
		}
		
		public static string PointInlineFilter {
			get {
				return ResourceManager.GetString("PointInlineFilter", resourceCulture);
			}
		}
		
		public static string PointLabelChangedUndoHeader {
			get {
				return ResourceManager.GetString("PointLabelChangedUndoHeader", resourceCulture);
			}
		}
		
		public static string PointPropertiesLabel {
			get {
				return ResourceManager.GetString("PointPropertiesLabel", resourceCulture);
			}
		}
		
		public static string PointRadiusChangedUndoHeader {
			get {
				return ResourceManager.GetString("PointRadiusChangedUndoHeader", resourceCulture);
			}
		}
		
		public static string Points {
			get {
				return ResourceManager.GetString("Points", resourceCulture);
			}
		}
		
		public static string PointSpacing {
			get {
				return ResourceManager.GetString("PointSpacing", resourceCulture);
			}
		}
		
		public static string PointSpacingArcView_MaxCurveOffsetTolerence {
			get {
				return ResourceManager.GetString("PointSpacingArcView_MaxCurveOffsetTolerence", resourceCulture);
			}
		}
		
		public static string PointSpacingFilter {
			get {
				return ResourceManager.GetString("PointSpacingFilter", resourceCulture);
			}
		}
		
		public static string PointSpacingPointsView_KeepPointsFurtherThan {
			get {
				return ResourceManager.GetString("PointSpacingPointsView_KeepPointsFurtherThan", resourceCulture);
			}
		}
		
		public static string PointSpacingPointsView_RemovePointsCloserThan {
			get {
				return ResourceManager.GetString("PointSpacingPointsView_RemovePointsCloserThan", resourceCulture);
			}
		}
		
		public static string PointSpacingView_PointSpacing {
			get {
				return ResourceManager.GetString("PointSpacingView_PointSpacing", resourceCulture);
			}
		}
		
		public static string PointsToCircles {
			get {
				return ResourceManager.GetString("PointsToCircles", resourceCulture);
			}
		}
		
		public static string PointsUnitsLabel {
			get {
				return ResourceManager.GetString("PointsUnitsLabel", resourceCulture);
			}
		}
		
		public static string PointToCircleOptions {
			get {
				return ResourceManager.GetString("PointToCircleOptions", resourceCulture);
			}
		}
		
		public static string PointToCircleSettings {
			get {
				return ResourceManager.GetString("PointToCircleSettings", resourceCulture);
			}
		}
		
		public static string PointToolLabel {
			get {
				return ResourceManager.GetString("PointToolLabel", resourceCulture);
			}
		}
		
		public static string Polar {
			get {
				return ResourceManager.GetString("Polar", resourceCulture);
			}
		}
		
		public static string PolarLabel {
			get {
				return ResourceManager.GetString("PolarLabel", resourceCulture);
			}
		}
		
		public static string PolarOptionsLabel {
			get {
				return ResourceManager.GetString("PolarOptionsLabel", resourceCulture);
			}
		}
		
		public static string Poly {
			get {
				return ResourceManager.GetString("Poly", resourceCulture);
			}
		}
		
		public static string PolygonCreationTool {
			get {
				return ResourceManager.GetString("PolygonCreationTool", resourceCulture);
			}
		}
		
		public static string PolygonCreationToolDescription {
			get {
				return ResourceManager.GetString("PolygonCreationToolDescription", resourceCulture);
			}
		}
		
		public static string PolygonLabel {
			get {
				return ResourceManager.GetString("PolygonLabel", resourceCulture);
			}
		}
		
		public static string Polyline {
			get {
				return ResourceManager.GetString("Polyline", resourceCulture);
			}
		}
		
		public static string PolylineCoordinates {
			get {
				return ResourceManager.GetString("PolylineCoordinates", resourceCulture);
			}
		}
		
		public static string PolylineCreationTool {
			get {
				return ResourceManager.GetString("PolylineCreationTool", resourceCulture);
			}
		}
		
		public static string PolylineCreationToolDescription {
			get {
				return ResourceManager.GetString("PolylineCreationToolDescription", resourceCulture);
			}
		}
		
		public static string PolylinePropertiesLabel {
			get {
				return ResourceManager.GetString("PolylinePropertiesLabel", resourceCulture);
			}
		}
		
		public static string Portrait {
			get {
				return ResourceManager.GetString("Portrait", resourceCulture);
			}
		}
		
		public static string Position {
			get {
				return ResourceManager.GetString("Position", resourceCulture);
			}
		}
		
		public static string PositionOptionsLabel {
			get {
				return ResourceManager.GetString("PositionOptionsLabel", resourceCulture);
			}
		}
		
		public static string Positive {
			get {
				return ResourceManager.GetString("Positive", resourceCulture);
			}
		}
		
		public static string Preferences {
			get {
				return ResourceManager.GetString("Preferences", resourceCulture);
			}
		}
		
		public static string Preset {
			get {
				return ResourceManager.GetString("Preset", resourceCulture);
			}
		}
		
		public static string PresetName {
			get {
				return ResourceManager.GetString("PresetName", resourceCulture);
			}
		}
		
		public static string Presets {
			get {
				return ResourceManager.GetString("Presets", resourceCulture);
			}
		}
		
		public static string PressF1ForMoreHelp {
			get {
				return ResourceManager.GetString("PressF1ForMoreHelp", resourceCulture);
			}
		}
		
		public static string Preview {
			get {
				return ResourceManager.GetString("Preview", resourceCulture);
			}
		}
		
		public static string PreviewBrightness {
			get {
				return ResourceManager.GetString("PreviewBrightness", resourceCulture);
			}
		}
		
		public static string PreviewingLabel {
			get {
				return ResourceManager.GetString("PreviewingLabel", resourceCulture);
			}
		}
		
		public static string PreviewingOptionsLabel {
			get {
				return ResourceManager.GetString("PreviewingOptionsLabel", resourceCulture);
			}
		}
		
		public static string PreviewLabel {
			get {
				return ResourceManager.GetString("PreviewLabel", resourceCulture);
			}
		}
		
		public static string PreviousNest {
			get {
				return ResourceManager.GetString("PreviousNest", resourceCulture);
			}
		}
		
		public static string PreviousTool {
			get {
				return ResourceManager.GetString("PreviousTool", resourceCulture);
			}
		}
		
		public static string Primary {
			get {
				return ResourceManager.GetString("Primary", resourceCulture);
			}
		}
		
		public static string PrintTextWithBarcode {
			get {
				return ResourceManager.GetString("PrintTextWithBarcode", resourceCulture);
			}
		}
		
		public static string Priority {
			get {
				return ResourceManager.GetString("Priority", resourceCulture);
			}
		}
		
		public static string ProductUpdates {
			get {
				return ResourceManager.GetString("ProductUpdates", resourceCulture);
			}
		}
		
		public static string Project {
			get {
				return ResourceManager.GetString("Project", resourceCulture);
			}
		}
		
		public static string ProjectFileDescription {
			get {
				return ResourceManager.GetString("ProjectFileDescription", resourceCulture);
			}
		}
		
		public static string ProjectStatistics_OfElements {
			get {
				return ResourceManager.GetString("ProjectStatistics_OfElements", resourceCulture);
			}
		}
		
		public static string ProjectStatistics_OfNests {
			get {
				return ResourceManager.GetString("ProjectStatistics_OfNests", resourceCulture);
			}
		}
		
		public static string ProjectStatistics_OfPatterns {
			get {
				return ResourceManager.GetString("ProjectStatistics_OfPatterns", resourceCulture);
			}
		}
		
		public static string PropertiesLabel {
			get {
				return ResourceManager.GetString("PropertiesLabel", resourceCulture);
			}
		}
		
		public static string ProportionalLabel {
			get {
				return ResourceManager.GetString("ProportionalLabel", resourceCulture);
			}
		}
		
		public static string Quantity {
			get {
				return ResourceManager.GetString("Quantity", resourceCulture);
			}
		}
		
		public static string QuarterRotation {
			get {
				return ResourceManager.GetString("QuarterRotation", resourceCulture);
			}
		}
		
		public static string Quota {
			get {
				return ResourceManager.GetString("Quota", resourceCulture);
			}
		}
		
		public static string RadialGradient {
			get {
				return ResourceManager.GetString("RadialGradient", resourceCulture);
			}
		}
		
		public static string Radians {
			get {
				return ResourceManager.GetString("Radians", resourceCulture);
			}
		}
		
		public static string RadiansSymbol {
			get {
				return ResourceManager.GetString("RadiansSymbol", resourceCulture);
			}
		}
		
		public static string Radius {
			get {
				return ResourceManager.GetString("Radius", resourceCulture);
			}
		}
		
		public static string RadiusALabel {
			get {
				return ResourceManager.GetString("RadiusALabel", resourceCulture);
			}
		}
		
		public static string RadiusBLabel {
			get {
				return ResourceManager.GetString("RadiusBLabel", resourceCulture);
			}
		}
		
		public static string RadiusLabel {
			get {
				return ResourceManager.GetString("RadiusLabel", resourceCulture);
			}
		}
		
		public static string RadiusOnCornersLabel {
			get {
				return ResourceManager.GetString("RadiusOnCornersLabel", resourceCulture);
			}
		}
		
		public static string Range {
			get {
				return ResourceManager.GetString("Range", resourceCulture);
			}
		}
		
		public static string Ratio {
			get {
				return ResourceManager.GetString("Ratio", resourceCulture);
			}
		}
		
		public static string RColonLabel {
			get {
				return ResourceManager.GetString("RColonLabel", resourceCulture);
			}
		}
		
		public static string Readonly {
			get {
				return ResourceManager.GetString("Readonly", resourceCulture);
			}
		}
		
		public static string Ready {
			get {
				return ResourceManager.GetString("Ready", resourceCulture);
			}
		}
		
		public static string Recent {
			get {
				return ResourceManager.GetString("Recent", resourceCulture);
			}
		}
		
		public static string RecentHistory {
			get {
				return ResourceManager.GetString("RecentHistory", resourceCulture);
			}
		}
		
		public static string RecentItemOpenFolderErrorText {
			get {
				return ResourceManager.GetString("RecentItemOpenFolderErrorText", resourceCulture);
			}
		}
		
		public static string RecentPlaces {
			get {
				return ResourceManager.GetString("RecentPlaces", resourceCulture);
			}
		}
		
		public static string RecentProjects {
			get {
				return ResourceManager.GetString("RecentProjects", resourceCulture);
			}
		}
		
		public static string Rectangle {
			get {
				return ResourceManager.GetString("Rectangle", resourceCulture);
			}
		}
		
		public static string RectangleCreationTool {
			get {
				return ResourceManager.GetString("RectangleCreationTool", resourceCulture);
			}
		}
		
		public static string RectangleCreationToolDescription {
			get {
				return ResourceManager.GetString("RectangleCreationToolDescription", resourceCulture);
			}
		}
		
		public static string RectanglePropertiesLabel {
			get {
				return ResourceManager.GetString("RectanglePropertiesLabel", resourceCulture);
			}
		}
		
		public static string Redo {
			get {
				return ResourceManager.GetString("Redo", resourceCulture);
			}
		}
		
		public static string RedoStack {
			get {
				return ResourceManager.GetString("RedoStack", resourceCulture);
			}
		}
		
		public static string Ref {
			get {
				return ResourceManager.GetString("Ref", resourceCulture);
			}
		}
		
		public static string RegisterMarker {
			get {
				return ResourceManager.GetString("RegisterMarker", resourceCulture);
			}
		}
		
		public static string RegisterMarkers {
			get {
				return ResourceManager.GetString("RegisterMarkers", resourceCulture);
			}
		}
		
		public static string RejoinPolylines {
			get {
				return ResourceManager.GetString("RejoinPolylines", resourceCulture);
			}
		}

		public static string Relative {
			get {
				return ResourceManager.GetString("Relative", resourceCulture);
			}
		}

		public static string RelativeCenterLabel {
			get {
				return ResourceManager.GetString("RelativeCenterLabel", resourceCulture);
			}
		}

		public static string RelativePolar {
			get {
				return ResourceManager.GetString("RelativePolar", resourceCulture);
			}
		}

		public static string RelativePolarFirstLetter {
			get {
				return ResourceManager.GetString("RelativePolarFirstLetter", resourceCulture);
			}
		}

		public static string RelativePolarRemainingLetters {
			get {
				return ResourceManager.GetString("RelativePolarRemainingLetters", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Do you want to restart {0}?.
		/// </summary>
		public static string RelaunchOptions {
			get {
				return ResourceManager.GetString("RelaunchOptions", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Do you want to restart {0} and recover the unsaved work?.
		/// </summary>
		public static string RelaunchOptionsWithRecovery {
			get {
				return ResourceManager.GetString("RelaunchOptionsWithRecovery", resourceCulture);
			}
		}

		public static string Remove {
			get {
				return ResourceManager.GetString("Remove", resourceCulture);
			}
		}

		public static string RemoveAll {
			get {
				return ResourceManager.GetString("RemoveAll", resourceCulture);
			}
		}

		public static string RemoveAllButThis {
			get {
				return ResourceManager.GetString("RemoveAllButThis", resourceCulture);
			}
		}

		public static string RemoveAllConfirmationHeader {
			get {
				return ResourceManager.GetString("RemoveAllConfirmationHeader", resourceCulture);
			}
		}

		public static string RemoveAllNotchesConfirmation {
			get {
				return ResourceManager.GetString("RemoveAllNotchesConfirmation", resourceCulture);
			}
		}

		public static string RemoveAnchor {
			get {
				return ResourceManager.GetString("RemoveAnchor", resourceCulture);
			}
		}

		public static string RemoveCurrentConfigurationConfirmation {
			get {
				return ResourceManager.GetString("RemoveCurrentConfigurationConfirmation", resourceCulture);
			}
		}

		public static string RemovedElementsUndoHeader {
			get {
				return ResourceManager.GetString("RemovedElementsUndoHeader", resourceCulture);
			}
		}

		public static string RemovedPointUndoHeader {
			get {
				return ResourceManager.GetString("RemovedPointUndoHeader", resourceCulture);
			}
		}

		public static string RemoveNotchUndoHeader {
			get {
				return ResourceManager.GetString("RemoveNotchUndoHeader", resourceCulture);
			}
		}

		public static string RemoveOffsetPresetConfirmation {
			get {
				return ResourceManager.GetString("RemoveOffsetPresetConfirmation", resourceCulture);
			}
		}

		public static string RemovePoint {
			get {
				return ResourceManager.GetString("RemovePoint", resourceCulture);
			}
		}

		public static string RemovePointIf {
			get {
				return ResourceManager.GetString("RemovePointIf", resourceCulture);
			}
		}

		public static string RemoveSeam {
			get {
				return ResourceManager.GetString("RemoveSeam", resourceCulture);
			}
		}

		public static string RemoveSelectedKeysS {
			get {
				return ResourceManager.GetString("RemoveSelectedKeysS", resourceCulture);
			}
		}

		public static string RemovesTheGradientStop {
			get {
				return ResourceManager.GetString("RemovesTheGradientStop", resourceCulture);
			}
		}

		public static string RemovesThePreset {
			get {
				return ResourceManager.GetString("RemovesThePreset", resourceCulture);
			}
		}

		public static string RemoveTerms {
			get {
				return ResourceManager.GetString("RemoveTerms", resourceCulture);
			}
		}

		public static string RemoveThis {
			get {
				return ResourceManager.GetString("RemoveThis", resourceCulture);
			}
		}

		public static string RemovingDefaultNest {
			get {
				return ResourceManager.GetString("RemovingDefaultNest", resourceCulture);
			}
		}

		public static string RemovingNest {
			get {
				return ResourceManager.GetString("RemovingNest", resourceCulture);
			}
		}

		public static string RemovingNests {
			get {
				return ResourceManager.GetString("RemovingNests", resourceCulture);
			}
		}

		public static string RemovingPointFromShortPolyline {
			get {
				return ResourceManager.GetString("RemovingPointFromShortPolyline", resourceCulture);
			}
		}

		public static string Rename {
			get {
				return ResourceManager.GetString("Rename", resourceCulture);
			}
		}

		public static string RenderDescriptions {
			get {
				return ResourceManager.GetString("RenderDescriptions", resourceCulture);
			}
		}

		public static string RenderingCanvas {
			get {
				return ResourceManager.GetString("RenderingCanvas", resourceCulture);
			}
		}

		public static string RenderToBitmap {
			get {
				return ResourceManager.GetString("RenderToBitmap", resourceCulture);
			}
		}

		public static string RenderToSurface {
			get {
				return ResourceManager.GetString("RenderToSurface", resourceCulture);
			}
		}

		public static string RepeatEveryLabel {
			get {
				return ResourceManager.GetString("RepeatEveryLabel", resourceCulture);
			}
		}

		public static string RepeatLabel {
			get {
				return ResourceManager.GetString("RepeatLabel", resourceCulture);
			}
		}

		public static string RepeatOptions {
			get {
				return ResourceManager.GetString("RepeatOptions", resourceCulture);
			}
		}

		public static string ReplaceDebugOnly {
			get {
				return ResourceManager.GetString("ReplaceDebugOnly", resourceCulture);
			}
		}

		public static string ReplaceLabel {
			get {
				return ResourceManager.GetString("ReplaceLabel", resourceCulture);
			}
		}

		public static string ReplaceNotches {
			get {
				return ResourceManager.GetString("ReplaceNotches", resourceCulture);
			}
		}

		public static string ReplaceOptions {
			get {
				return ResourceManager.GetString("ReplaceOptions", resourceCulture);
			}
		}

		public static string RequestedSize {
			get {
				return ResourceManager.GetString("RequestedSize", resourceCulture);
			}
		}

		public static string RequiredSpacing {
			get {
				return ResourceManager.GetString("RequiredSpacing", resourceCulture);
			}
		}

		public static string RequiredSpacingMeasurement {
			get {
				return ResourceManager.GetString("RequiredSpacingMeasurement", resourceCulture);
			}
		}

		public static string Reset {
			get {
				return ResourceManager.GetString("Reset", resourceCulture);
			}
		}

		public static string ResetAll {
			get {
				return ResourceManager.GetString("ResetAll", resourceCulture);
			}
		}

		public static string ResetAllPriorities {
			get {
				return ResourceManager.GetString("ResetAllPriorities", resourceCulture);
			}
		}

		public static string ResetCounter {
			get {
				return ResourceManager.GetString("ResetCounter", resourceCulture);
			}
		}

		public static string ResetDockingLayoutConfirmation {
			get {
				return ResourceManager.GetString("ResetDockingLayoutConfirmation", resourceCulture);
			}
		}
    }
}
