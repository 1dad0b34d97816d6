namespace Quaneren.PatternSmith.Properties {
    
    
    public partial class Resources {
        
        public static string AddPattern {
            get {
                return ResourceManager.GetString("AddPattern", resourceCulture);
            }
        }
        
        public static string AddPatterns {
            get {
                return ResourceManager.GetString("AddPatterns", resourceCulture);
            }
        }
        
        public static string AddPatternsDescription {
            get {
                return ResourceManager.GetString("AddPatternsDescription", resourceCulture);
            }
        }
        
        public static string AddPatternToProjectAfterEditorClose {
            get {
                return ResourceManager.GetString("AddPatternToProjectAfterEditorClose", resourceCulture);
            }
        }
        
        public static string AllOtherElements {
            get {
                return ResourceManager.GetString("AllOtherElements", resourceCulture);
            }
        }
        
        public static string AllowAddingPatterns {
            get {
                return ResourceManager.GetString("AllowAddingPatterns", resourceCulture);
            }
        }
        
        public static string AllowChangingCopyProperties {
            get {
                return ResourceManager.GetString("AllowChangingCopyProperties", resourceCulture);
            }
        }
        
        public static string AllowChangingNestProperties {
            get {
                return ResourceManager.GetString("AllowChangingNestProperties", resourceCulture);
            }
        }
        
        public static string AllowChangingPatternLocation {
            get {
                return ResourceManager.GetString("AllowChangingPatternLocation", resourceCulture);
            }
        }
        
        public static string AllowEditingPatterns {
            get {
                return ResourceManager.GetString("AllowEditingPatterns", resourceCulture);
            }
        }
        
        public static string AllowNestingPatterns {
            get {
                return ResourceManager.GetString("AllowNestingPatterns", resourceCulture);
            }
        }
        
        public static string AllowProActiveSettings {
            get {
                return ResourceManager.GetString("AllowProActiveSettings", resourceCulture);
            }
        }
        
        public static string AllowProjectSaving {
            get {
                return ResourceManager.GetString("AllowProjectSaving", resourceCulture);
            }
        }
        
        public static string AllowRemovingPatterns {
            get {
                return ResourceManager.GetString("AllowRemovingPatterns", resourceCulture);
            }
        }
        
        public static string ApplicationRestartRequiredMessage {
            get {
                return ResourceManager.GetString("ApplicationRestartRequiredMessage", resourceCulture);
            }
        }
        
        public static string Array {
            get {
                return ResourceManager.GetString("Array", resourceCulture);
            }
        }
        
        public static string BackupCurrentSettings {
            get {
                return ResourceManager.GetString("BackupCurrentSettings", resourceCulture);
            }
        }
        
        public static string Bottom {
            get {
                return ResourceManager.GetString("Bottom", resourceCulture);
            }
        }
        
        public static string CadShot {
            get {
                return ResourceManager.GetString("CadShot", resourceCulture);
            }
        }
        
        public static string CadShotErrorNotFound {
            get {
                return ResourceManager.GetString("CadShotErrorNotFound", resourceCulture);
            }
        }
        
        public static string CadShotImageFileCorruptError {
            get {
                return ResourceManager.GetString("CadShotImageFileCorruptError", resourceCulture);
            }
        }
        
        public static string CadShotLoadError {
            get {
                return ResourceManager.GetString("CadShotLoadError", resourceCulture);
            }
        }
        
        public static string CadShotMobile {
            get {
                return ResourceManager.GetString("CadShotMobile", resourceCulture);
            }
        }
        
        public static string CancelPatternChanges {
            get {
                return ResourceManager.GetString("CancelPatternChanges", resourceCulture);
            }
        }
        
        public static string CannotEditHideNestWithCopies {
            get {
                return ResourceManager.GetString("CannotEditHideNestWithCopies", resourceCulture);
            }
        }
        
        public static string CantRemoveNestedPatternsWhilePlottingMessage {
            get {
                return ResourceManager.GetString("CantRemoveNestedPatternsWhilePlottingMessage", resourceCulture);
            }
        }
        
        public static string ChangePatternFillColors {
            get {
                return ResourceManager.GetString("ChangePatternFillColors", resourceCulture);
            }
        }
        
        public static string ChangePatternFillColorsDescription {
            get {
                return ResourceManager.GetString("ChangePatternFillColorsDescription", resourceCulture);
            }
        }
        
        public static string ChangePatternsFillColors {
            get {
                return ResourceManager.GetString("ChangePatternsFillColors", resourceCulture);
            }
        }
        
        public static string CheckAll {
            get {
                return ResourceManager.GetString("CheckAll", resourceCulture);
            }
        }
        
        public static string CheckForUpdates {
            get {
                return ResourceManager.GetString("CheckForUpdates", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string CloseAllDocumentsBeforeResettingLayout {
            get {
                return ResourceManager.GetString("CloseAllDocumentsBeforeResettingLayout", resourceCulture);
            }
        }
        
        public static string CloseEditor {
            get {
                return ResourceManager.GetString("CloseEditor", resourceCulture);
            }
        }
        
        public static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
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
        
        public static string CopyHexCode {
            get {
                return ResourceManager.GetString("CopyHexCode", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        public static string CurrentlyUsingWithColon {
            get {
                return ResourceManager.GetString("CurrentlyUsingWithColon", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string DockingLayouts {
            get {
                return ResourceManager.GetString("DockingLayouts", resourceCulture);
            }
        }
        
        public static string DoNothing {
            get {
                return ResourceManager.GetString("DoNothing", resourceCulture);
            }
        }
        
        public static string Duplicate {
            get {
                return ResourceManager.GetString("Duplicate", resourceCulture);
            }
        }
        
        public static string DuplicateDelta {
            get {
                return ResourceManager.GetString("DuplicateDelta", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static byte[] EditorDockSite {
            get {
                object obj = ResourceManager.GetObject("EditorDockSite", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string EditPatternWithName {
            get {
                return ResourceManager.GetString("EditPatternWithName", resourceCulture);
            }
        }
        
        public static string EditPatternWithoutName {
            get {
                return ResourceManager.GetString("EditPatternWithoutName", resourceCulture);
            }
        }
        
        public static string EditTemplatePatternConfirmation {
            get {
                return ResourceManager.GetString("EditTemplatePatternConfirmation", resourceCulture);
            }
        }
        
        public static string EmptyPatternDisallowedMessaged {
            get {
                return ResourceManager.GetString("EmptyPatternDisallowedMessaged", resourceCulture);
            }
        }
        
        public static string EmptyPatternMessage {
            get {
                return ResourceManager.GetString("EmptyPatternMessage", resourceCulture);
            }
        }
        
        public static string EnteringWithSpacedEllipsis {
            get {
                return ResourceManager.GetString("EnteringWithSpacedEllipsis", resourceCulture);
            }
        }
        
        public static string ErrorLoadingUserSettings {
            get {
                return ResourceManager.GetString("ErrorLoadingUserSettings", resourceCulture);
            }
        }
        
        public static string ExportAs {
            get {
                return ResourceManager.GetString("ExportAs", resourceCulture);
            }
        }
        
        public static string ExportNest {
            get {
                return ResourceManager.GetString("ExportNest", resourceCulture);
            }
        }
        
        public static string ExportPlotterConfigurationInternalError {
            get {
                return ResourceManager.GetString("ExportPlotterConfigurationInternalError", resourceCulture);
            }
        }
        
        public static string ExportSettingsFailedMessage {
            get {
                return ResourceManager.GetString("ExportSettingsFailedMessage", resourceCulture);
            }
        }
        
        public static string ExportSettingsFilePrefix {
            get {
                return ResourceManager.GetString("ExportSettingsFilePrefix", resourceCulture);
            }
        }
        
        public static string FailedConnectingToMaterialLibrary {
            get {
                return ResourceManager.GetString("FailedConnectingToMaterialLibrary", resourceCulture);
            }
        }
        
        public static string FileDoesNotExistError {
            get {
                return ResourceManager.GetString("FileDoesNotExistError", resourceCulture);
            }
        }
        
        public static string FindingOverlappingEntities {
            get {
                return ResourceManager.GetString("FindingOverlappingEntities", resourceCulture);
            }
        }
        
        public static string HelpManual {
            get {
                return ResourceManager.GetString("HelpManual", resourceCulture);
            }
        }
        
        public static string OpenContainingFolder {
            get {
                return ResourceManager.GetString("OpenContainingFolder", resourceCulture);
            }
        }
        
        public static string PasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDoNotMatch", resourceCulture);
            }
        }
        
        public static string PlottingOptions {
            get {
                return ResourceManager.GetString("PlottingOptions", resourceCulture);
            }
        }
        
        public static string PrintShot {
            get {
                return ResourceManager.GetString("PrintShot", resourceCulture);
            }
        }
        
        public static string QuanerenFiles {
            get {
                return ResourceManager.GetString("QuanerenFiles", resourceCulture);
            }
        }
        
        public static string QuickStart {
            get {
                return ResourceManager.GetString("QuickStart", resourceCulture);
            }
        }
        
        public static string ReleaseNotes {
            get {
                return ResourceManager.GetString("ReleaseNotes", resourceCulture);
            }
        }
        
        public static string RemoveAllButThis {
            get {
                return ResourceManager.GetString("RemoveAllButThis", resourceCulture);
            }
        }
        
        public static string RemovePatternsConfirmation {
            get {
                return ResourceManager.GetString("RemovePatternsConfirmation", resourceCulture);
            }
        }
        
        public static string RemoveSelectedEntities {
            get {
                return ResourceManager.GetString("RemoveSelectedEntities", resourceCulture);
            }
        }
        
        public static string Rows {
            get {
                return ResourceManager.GetString("Rows", resourceCulture);
            }
        }
        
        public static string ScrollToSelected {
            get {
                return ResourceManager.GetString("ScrollToSelected", resourceCulture);
            }
        }
        
        public static string ShortcutKeysGuide {
            get {
                return ResourceManager.GetString("ShortcutKeysGuide", resourceCulture);
            }
        }
        
        public static string Slicer {
            get {
                return ResourceManager.GetString("Slicer", resourceCulture);
            }
        }
        
        public static string Snapping {
            get {
                return ResourceManager.GetString("Snapping", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string Stay {
            get {
                return ResourceManager.GetString("Stay", resourceCulture);
            }
        }
        
        public static string Striped {
            get {
                return ResourceManager.GetString("Striped", resourceCulture);
            }
        }
        
        public static string SuccessSaveFileTo {
            get {
                return ResourceManager.GetString("SuccessSaveFileTo", resourceCulture);
            }
        }
        
        public static string TemplateGenerationErrorNoVariables {
            get {
                return ResourceManager.GetString("TemplateGenerationErrorNoVariables", resourceCulture);
            }
        }
        
        public static string Templates {
            get {
                return ResourceManager.GetString("Templates", resourceCulture);
            }
        }
        
        public static string TemplatesCouldntBeLaunchedError {
            get {
                return ResourceManager.GetString("TemplatesCouldntBeLaunchedError", resourceCulture);
            }
        }
        
        public static string TextDrillingPunching {
            get {
                return ResourceManager.GetString("TextDrillingPunching", resourceCulture);
            }
        }
        
        public static string ThirdPartyFiles {
            get {
                return ResourceManager.GetString("ThirdPartyFiles", resourceCulture);
            }
        }
        
        public static string ToeHelpText {
            get {
                return ResourceManager.GetString("ToeHelpText", resourceCulture);
            }
        }
        
        public static string ToolPropertiesTitle {
            get {
                return ResourceManager.GetString("ToolPropertiesTitle", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string TooManyPointsInElementsWarning {
            get {
                return ResourceManager.GetString("TooManyPointsInElementsWarning", resourceCulture);
            }
        }
        
        public static string TooSmallTextMessage {
            get {
                return ResourceManager.GetString("TooSmallTextMessage", resourceCulture);
            }
        }
        
        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        public static string UnableToRetrieveHideNestImage {
            get {
                return ResourceManager.GetString("UnableToRetrieveHideNestImage", resourceCulture);
            }
        }
        
        public static string UncheckAll {
            get {
                return ResourceManager.GetString("UncheckAll", resourceCulture);
            }
        }
        
        public static string UnlimitedLabel {
            get {
                return ResourceManager.GetString("UnlimitedLabel", resourceCulture);
            }
        }
        
        public static string UnsupportedScaposDongle {
            get {
                return ResourceManager.GetString("UnsupportedScaposDongle", resourceCulture);
            }
        }
        
        public static string UseForAll {
            get {
                return ResourceManager.GetString("UseForAll", resourceCulture);
            }
        }
        
        public static string UsePassword {
            get {
                return ResourceManager.GetString("UsePassword", resourceCulture);
            }
        }
        
        public static string UseSelectionAsPerimeter {
            get {
                return ResourceManager.GetString("UseSelectionAsPerimeter", resourceCulture);
            }
        }
        
        public static string VerticalLines {
            get {
                return ResourceManager.GetString("VerticalLines", resourceCulture);
            }
        }
        
        public static string ViewInExplorer {
            get {
                return ResourceManager.GetString("ViewInExplorer", resourceCulture);
            }
        }
        
        public static string ViewProperties {
            get {
                return ResourceManager.GetString("ViewProperties", resourceCulture);
            }
        }
        
        public static string VisionSystem {
            get {
                return ResourceManager.GetString("VisionSystem", resourceCulture);
            }
        }
        
        public static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        public static string XPSDocument {
            get {
                return ResourceManager.GetString("XPSDocument", resourceCulture);
            }
        }
        
    
        public static string AblFiles {
            get {
                return ResourceManager.GetString("AblFiles", resourceCulture);
            }
        }
        
        public static string CadShotFiles {
            get {
                return ResourceManager.GetString("CadShotFiles", resourceCulture);
            }
        }
        
        public static string CadShotImageFiles {
            get {
                return ResourceManager.GetString("CadShotImageFiles", resourceCulture);
            }
        }
        
        public static string CmdFiles {
            get {
                return ResourceManager.GetString("CmdFiles", resourceCulture);
            }
        }
        
        public static string DxfFiles {
            get {
                return ResourceManager.GetString("DxfFiles", resourceCulture);
            }
        }
        
        public static string ExportFailed {
            get {
                return ResourceManager.GetString("ExportFailed", resourceCulture);
            }
        }
        
        public static string GerberFiles {
            get {
                return ResourceManager.GetString("GerberFiles", resourceCulture);
            }
        }
        
        public static string NtvFiles {
            get {
                return ResourceManager.GetString("NtvFiles", resourceCulture);
            }
        }
        
        public static string PanFiles {
            get {
                return ResourceManager.GetString("PanFiles", resourceCulture);
            }
        }
        
        public static string PatFiles {
            get {
                return ResourceManager.GetString("PatFiles", resourceCulture);
            }
        }
        
        public static string PdfFiles {
            get {
                return ResourceManager.GetString("PdfFiles", resourceCulture);
            }
        }
        
        public static string PostScriptFiles {
            get {
                return ResourceManager.GetString("PostScriptFiles", resourceCulture);
            }
        }
        
        public static string PrintShotNeedsConveyor {
            get {
                return ResourceManager.GetString("PrintShotNeedsConveyor", resourceCulture);
            }
        }
        
        public static string ProjectOpened {
            get {
                return ResourceManager.GetString("ProjectOpened", resourceCulture);
            }
        }

        public static string ResetSeamPresetsConfirmation {
            get {
                return ResourceManager.GetString("ResetSeamPresetsConfirmation", resourceCulture);
            }
        }
    }
}
