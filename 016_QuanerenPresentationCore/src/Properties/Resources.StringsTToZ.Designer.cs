namespace Quaneren.Presentation.Core.Properties {
    using System;
    
    
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Thin Points.
        /// </summary>
        public static string ThinPointsUndoHeader {
            get {
                return ResourceManager.GetString("ThinPointsUndoHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tick Frequency.
        /// </summary>
        public static string TickFrequency {
            get {
                return ResourceManager.GetString("TickFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tile Horizontally.
        /// </summary>
        public static string TileHorizontally {
            get {
                return ResourceManager.GetString("TileHorizontally", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tile Vertically.
        /// </summary>
        public static string TileVertically {
            get {
                return ResourceManager.GetString("TileVertically", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cut Tolerance.
        /// </summary>
        public static string Tolerance {
            get {
                return ResourceManager.GetString("Tolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cut Tolerance:.
        /// </summary>
        public static string ToleranceLabel {
            get {
                return ResourceManager.GetString("ToleranceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool.
        /// </summary>
        public static string Tool {
            get {
                return ResourceManager.GetString("Tool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (or {1}).
        /// </summary>
        public static string ToolAndElementType {
            get {
                return ResourceManager.GetString("ToolAndElementType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Crease.
        /// </summary>
        public static string ToolCrease {
            get {
                return ResourceManager.GetString("ToolCrease", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        public static string ToolCut {
            get {
                return ResourceManager.GetString("ToolCut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dot Mark.
        /// </summary>
        public static string ToolDotMark {
            get {
                return ResourceManager.GetString("ToolDotMark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drill.
        /// </summary>
        public static string ToolDrill {
            get {
                return ResourceManager.GetString("ToolDrill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool:.
        /// </summary>
        public static string ToolLabel {
            get {
                return ResourceManager.GetString("ToolLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark.
        /// </summary>
        public static string ToolMark {
            get {
                return ResourceManager.GetString("ToolMark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notch.
        /// </summary>
        public static string ToolNotch {
            get {
                return ResourceManager.GetString("ToolNotch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (or {1} element).
        /// </summary>
        public static string ToolOrElementType {
            get {
                return ResourceManager.GetString("ToolOrElementType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print.
        /// </summary>
        public static string ToolPrint {
            get {
                return ResourceManager.GetString("ToolPrint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Punch.
        /// </summary>
        public static string ToolPunch {
            get {
                return ResourceManager.GetString("ToolPunch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference.
        /// </summary>
        public static string ToolReference {
            get {
                return ResourceManager.GetString("ToolReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools.
        /// </summary>
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tooltip Delay.
        /// </summary>
        public static string TooltipDelay {
            get {
                return ResourceManager.GetString("TooltipDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top.
        /// </summary>
        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Center Aligned.
        /// </summary>
        public static string TopCenterAlign {
            get {
                return ResourceManager.GetString("TopCenterAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Left.
        /// </summary>
        public static string TopLeft {
            get {
                return ResourceManager.GetString("TopLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Left Aligned.
        /// </summary>
        public static string TopLeftAlign {
            get {
                return ResourceManager.GetString("TopLeftAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Right.
        /// </summary>
        public static string TopRight {
            get {
                return ResourceManager.GetString("TopRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Right Aligned.
        /// </summary>
        public static string TopRightAlign {
            get {
                return ResourceManager.GetString("TopRightAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total Area.
        /// </summary>
        public static string TotalArea {
            get {
                return ResourceManager.GetString("TotalArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total Length:.
        /// </summary>
        public static string TotalLengthLabel {
            get {
                return ResourceManager.GetString("TotalLengthLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total Perimeter.
        /// </summary>
        public static string TotalPerimeter {
            get {
                return ResourceManager.GetString("TotalPerimeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transition Angle.
        /// </summary>
        public static string TransitionAngle {
            get {
                return ResourceManager.GetString("TransitionAngle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transitions.
        /// </summary>
        public static string Transitions {
            get {
                return ResourceManager.GetString("Transitions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Triangle.
        /// </summary>
        public static string TriangleCreationTool {
            get {
                return ResourceManager.GetString("TriangleCreationTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to draw triangles.
        /// </summary>
        public static string TriangleCreationToolDescription {
            get {
                return ResourceManager.GetString("TriangleCreationToolDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Triangle:.
        /// </summary>
        public static string TriangleLabel {
            get {
                return ResourceManager.GetString("TriangleLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trim.
        /// </summary>
        public static string Trim {
            get {
                return ResourceManager.GetString("Trim", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trim Corners.
        /// </summary>
        public static string TrimCorners {
            get {
                return ResourceManager.GetString("TrimCorners", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trim To Ray.
        /// </summary>
        public static string TrimToRay {
            get {
                return ResourceManager.GetString("TrimToRay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to find.
        /// </summary>
        public static string UnableToFind {
            get {
                return ResourceManager.GetString("UnableToFind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to find part of the path.
        /// </summary>
        public static string UnableToFindPartOfPath {
            get {
                return ResourceManager.GetString("UnableToFindPartOfPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unavailable Aliasing:.
        /// </summary>
        public static string UnavailableAliases {
            get {
                return ResourceManager.GetString("UnavailableAliases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undistortion Failed.
        /// </summary>
        public static string UndistortionFailedError {
            get {
                return ResourceManager.GetString("UndistortionFailedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo Stack.
        /// </summary>
        public static string UndoStack {
            get {
                return ResourceManager.GetString("UndoStack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ungroup.
        /// </summary>
        public static string UngroupTool {
            get {
                return ResourceManager.GetString("UngroupTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ungroup selected elements.
        /// </summary>
        public static string UngroupToolDescription {
            get {
                return ResourceManager.GetString("UngroupToolDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ungroup.
        /// </summary>
        public static string UngroupToolUndoHeader {
            get {
                return ResourceManager.GetString("UngroupToolUndoHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unit:.
        /// </summary>
        public static string UnitLabel {
            get {
                return ResourceManager.GetString("UnitLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units.
        /// </summary>
        public static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units :.
        /// </summary>
        public static string UnitsColon {
            get {
                return ResourceManager.GetString("UnitsColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units:.
        /// </summary>
        public static string UnitsWithColon {
            get {
                return ResourceManager.GetString("UnitsWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unpin.
        /// </summary>
        public static string UnpinHeader {
            get {
                return ResourceManager.GetString("UnpinHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to save unsaved changes?.
        /// </summary>
        public static string UnsavedChanges {
            get {
                return ResourceManager.GetString("UnsavedChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsaved Changes.
        /// </summary>
        public static string UnsavedChangesTitle {
            get {
                return ResourceManager.GetString("UnsavedChangesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There have been unsaved changes to current project, do you still want to proceed?.
        /// </summary>
        public static string UnsavedProjectQuestion {
            get {
                return ResourceManager.GetString("UnsavedProjectQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Untitled.
        /// </summary>
        public static string UntitledProjectName {
            get {
                return ResourceManager.GetString("UntitledProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up.
        /// </summary>
        public static string Up {
            get {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Icons.
        /// </summary>
        public static string UpdateIconFiles {
            get {
                return ResourceManager.GetString("UpdateIconFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upper Left.
        /// </summary>
        public static string UpperLeft {
            get {
                return ResourceManager.GetString("UpperLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upper Right.
        /// </summary>
        public static string UpperRight {
            get {
                return ResourceManager.GetString("UpperRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use.
        /// </summary>
        public static string Use {
            get {
                return ResourceManager.GetString("Use", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Circle Radius.
        /// </summary>
        public static string UseCircleRadius {
            get {
                return ResourceManager.GetString("UseCircleRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Measured Radius.
        /// </summary>
        public static string UseMeasuredRadius {
            get {
                return ResourceManager.GetString("UseMeasuredRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Interface.
        /// </summary>
        public static string UserInterface {
            get {
                return ResourceManager.GetString("UserInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vee:.
        /// </summary>
        public static string VeeLabel {
            get {
                return ResourceManager.GetString("VeeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vee Notches.
        /// </summary>
        public static string VeeNotches {
            get {
                return ResourceManager.GetString("VeeNotches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vendor.
        /// </summary>
        public static string Vendor {
            get {
                return ResourceManager.GetString("Vendor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vendor Stock Number:.
        /// </summary>
        public static string VendorStockNumber {
            get {
                return ResourceManager.GetString("VendorStockNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical.
        /// </summary>
        public static string Vertical {
            get {
                return ResourceManager.GetString("Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visibility.
        /// </summary>
        public static string Visibility {
            get {
                return ResourceManager.GetString("Visibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vision Camera failed to take a picture.
        /// </summary>
        public static string VisionBoardPictureFailedError {
            get {
                return ResourceManager.GetString("VisionBoardPictureFailedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vision Camera health check failed.
        /// </summary>
        public static string VisionCameraIsUnhealthyError {
            get {
                return ResourceManager.GetString("VisionCameraIsUnhealthyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Website.
        /// </summary>
        public static string Website {
            get {
                return ResourceManager.GetString("Website", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width:.
        /// </summary>
        public static string WidthColonLabel {
            get {
                return ResourceManager.GetString("WidthColonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string WidthLabel {
            get {
                return ResourceManager.GetString("WidthLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width:.
        /// </summary>
        public static string WidthLetterWithColon {
            get {
                return ResourceManager.GetString("WidthLetterWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work in Progress.
        /// </summary>
        public static string WorkInProgress {
            get {
                return ResourceManager.GetString("WorkInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This functionality is still a work in progress.
        /// </summary>
        public static string WorkInProgressDescription {
            get {
                return ResourceManager.GetString("WorkInProgressDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X.
        /// </summary>
        public static string X {
            get {
                return ResourceManager.GetString("X", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X:.
        /// </summary>
        public static string XColonLabel {
            get {
                return ResourceManager.GetString("XColonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X-factor:.
        /// </summary>
        public static string XFactorLabel {
            get {
                return ResourceManager.GetString("XFactorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Files.
        /// </summary>
        public static string XmlFiles {
            get {
                return ResourceManager.GetString("XmlFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X-offset:.
        /// </summary>
        public static string XOffsetLabel {
            get {
                return ResourceManager.GetString("XOffsetLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards.
        /// </summary>
        public static string Yards {
            get {
                return ResourceManager.GetString("Yards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards:.
        /// </summary>
        public static string YardsLabel {
            get {
                return ResourceManager.GetString("YardsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards/sec:.
        /// </summary>
        public static string YardsPerSecondLabel {
            get {
                return ResourceManager.GetString("YardsPerSecondLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards/sec/sec:.
        /// </summary>
        public static string YardsPerSecondSquaredLabel {
            get {
                return ResourceManager.GetString("YardsPerSecondSquaredLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards per second squared.
        /// </summary>
        public static string YardsPerSecondSquaredToolTip {
            get {
                return ResourceManager.GetString("YardsPerSecondSquaredToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yards per second.
        /// </summary>
        public static string YardsPerSecondToolTip {
            get {
                return ResourceManager.GetString("YardsPerSecondToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y:.
        /// </summary>
        public static string YColonLabel {
            get {
                return ResourceManager.GetString("YColonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-factor:.
        /// </summary>
        public static string YFactorLabel {
            get {
                return ResourceManager.GetString("YFactorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-offset:.
        /// </summary>
        public static string YOffsetLabel {
            get {
                return ResourceManager.GetString("YOffsetLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom.
        /// </summary>
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom All.
        /// </summary>
        public static string ZoomAll {
            get {
                return ResourceManager.GetString("ZoomAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom Background Photo.
        /// </summary>
        public static string ZoomBackgroundPhoto {
            get {
                return ResourceManager.GetString("ZoomBackgroundPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom Selection.
        /// </summary>
        public static string ZoomSelection {
            get {
                return ResourceManager.GetString("ZoomSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom To Pattern.
        /// </summary>
        public static string ZoomToPattern {
            get {
                return ResourceManager.GetString("ZoomToPattern", resourceCulture);
            }
        }
    }
}
