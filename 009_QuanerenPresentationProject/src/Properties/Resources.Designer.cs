namespace Quaneren.Presentation.Project.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quaneren.Presentation.Project.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddPlacementGroup {
            get {
                return ResourceManager.GetString("AddPlacementGroup", resourceCulture);
            }
        }

        public static string AddSeam {
            get {
                return ResourceManager.GetString("AddSeam", resourceCulture);
            }
        }

        public static string AddTool {
            get {
                return ResourceManager.GetString("AddTool", resourceCulture);
            }
        }

        public static string AllowNestingOfPatternsUndoDescription {
            get {
                return ResourceManager.GetString("AllowNestingOfPatternsUndoDescription", resourceCulture);
            }
        }

        public static string AllowNestingOfPatternsUndoTitle {
            get {
                return ResourceManager.GetString("AllowNestingOfPatternsUndoTitle", resourceCulture);
            }
        }

        public static string AllowNestingOfPatternUndoTitle {
            get {
                return ResourceManager.GetString("AllowNestingOfPatternUndoTitle", resourceCulture);
            }
        }

        public static string AllowPatternToBeNested {
            get {
                return ResourceManager.GetString("AllowPatternToBeNested", resourceCulture);
            }
        }

        public static string AllPatternsWereSelected {
            get {
                return ResourceManager.GetString("AllPatternsWereSelected", resourceCulture);
            }
        }

        public static string AnyRotation {
            get {
                return ResourceManager.GetString("AnyRotation", resourceCulture);
            }
        }

        public static string ArchiveBackgroundImages {
            get {
                return ResourceManager.GetString("ArchiveBackgroundImages", resourceCulture);
            }
        }

        public static string ArrangeGroupedPattern {
            get {
                return ResourceManager.GetString("ArrangeGroupedPattern", resourceCulture);
            }
        }

        public static string ArrangeGroupedPatterns {
            get {
                return ResourceManager.GetString("ArrangeGroupedPatterns", resourceCulture);
            }
        }

        public static string ArrangeGroupedPatternsDescription {
            get {
                return ResourceManager.GetString("ArrangeGroupedPatternsDescription", resourceCulture);
            }
        }

        public static string BackgroundImagesArchived {
            get {
                return ResourceManager.GetString("BackgroundImagesArchived", resourceCulture);
            }
        }

        public static string BoxPatternCreated {
            get {
                return ResourceManager.GetString("BoxPatternCreated", resourceCulture);
            }
        }

        public static string ChangeAllToReferenceTool {
            get {
                return ResourceManager.GetString("ChangeAllToReferenceTool", resourceCulture);
            }
        }

        public static string ChangedNotchProperties {
            get {
                return ResourceManager.GetString("ChangedNotchProperties", resourceCulture);
            }
        }

        public static string ChangedTextElements {
            get {
                return ResourceManager.GetString("ChangedTextElements", resourceCulture);
            }
        }

        public static string ChangeMaterial {
            get {
                return ResourceManager.GetString("ChangeMaterial", resourceCulture);
            }
        }

        public static string ChangePatternNotches {
            get {
                return ResourceManager.GetString("ChangePatternNotches", resourceCulture);
            }
        }

        public static string ChangePlacementGroup {
            get {
                return ResourceManager.GetString("ChangePlacementGroup", resourceCulture);
            }
        }

        public static string ChangePlacementGroups {
            get {
                return ResourceManager.GetString("ChangePlacementGroups", resourceCulture);
            }
        }

        public static string CombinedPatternName {
            get {
                return ResourceManager.GetString("CombinedPatternName", resourceCulture);
            }
        }

        public static string CombinePatterns {
            get {
                return ResourceManager.GetString("CombinePatterns", resourceCulture);
            }
        }

        public static string CombinePatternsHaveCopiesConfirmation {
            get {
                return ResourceManager.GetString("CombinePatternsHaveCopiesConfirmation", resourceCulture);
            }
        }

        public static string CombinePatternsHaveCopiesPermissionDenied {
            get {
                return ResourceManager.GetString("CombinePatternsHaveCopiesPermissionDenied", resourceCulture);
            }
        }

        public static string CombineSelected {
            get {
                return ResourceManager.GetString("CombineSelected", resourceCulture);
            }
        }

        public static string ConstrainPatternRotation {
            get {
                return ResourceManager.GetString("ConstrainPatternRotation", resourceCulture);
            }
        }

        public static string ConstrainPatternsRotation {
            get {
                return ResourceManager.GetString("ConstrainPatternsRotation", resourceCulture);
            }
        }

        public static string ConstrainPatternsToMaterial {
            get {
                return ResourceManager.GetString("ConstrainPatternsToMaterial", resourceCulture);
            }
        }

        public static string ConstrainPatternsToQuota {
            get {
                return ResourceManager.GetString("ConstrainPatternsToQuota", resourceCulture);
            }
        }

        public static string ConstrainPatternsToQuotaMultiplier {
            get {
                return ResourceManager.GetString("ConstrainPatternsToQuotaMultiplier", resourceCulture);
            }
        }

        public static string ConstrainPatternToMaterial {
            get {
                return ResourceManager.GetString("ConstrainPatternToMaterial", resourceCulture);
            }
        }

        public static string ConstrainPatternToQuota {
            get {
                return ResourceManager.GetString("ConstrainPatternToQuota", resourceCulture);
            }
        }

        public static string ConstrainPatternToQuotaMultiplier {
            get {
                return ResourceManager.GetString("ConstrainPatternToQuotaMultiplier", resourceCulture);
            }
        }

        public static string CopiesWereRemovedForCombinePatterns {
            get {
                return ResourceManager.GetString("CopiesWereRemovedForCombinePatterns", resourceCulture);
            }
        }

        public static string CopiesWereRemovedForPatternExtraction {
            get {
                return ResourceManager.GetString("CopiesWereRemovedForPatternExtraction", resourceCulture);
            }
        }

        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        public static string CopyRotation {
            get {
                return ResourceManager.GetString("CopyRotation", resourceCulture);
            }
        }

        public static string CreateBoxPattern {
            get {
                return ResourceManager.GetString("CreateBoxPattern", resourceCulture);
            }
        }

        public static string CurrentMaterialChanged {
            get {
                return ResourceManager.GetString("CurrentMaterialChanged", resourceCulture);
            }
        }

        public static string CurrentSizeDetectionRange {
            get {
                return ResourceManager.GetString("CurrentSizeDetectionRange", resourceCulture);
            }
        }

        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }

        public static string CutPattern {
            get {
                return ResourceManager.GetString("CutPattern", resourceCulture);
            }
        }

        public static string CutPatterns {
            get {
                return ResourceManager.GetString("CutPatterns", resourceCulture);
            }
        }

        public static string DeselectAll {
            get {
                return ResourceManager.GetString("DeselectAll", resourceCulture);
            }
        }

        public static string DigitizedPatternsWereImported {
            get {
                return ResourceManager.GetString("DigitizedPatternsWereImported", resourceCulture);
            }
        }

        public static string DisallowNestingOfPatternsUndoDescription {
            get {
                return ResourceManager.GetString("DisallowNestingOfPatternsUndoDescription", resourceCulture);
            }
        }

        public static string DisallowNestingOfPatternsUndoTitle {
            get {
                return ResourceManager.GetString("DisallowNestingOfPatternsUndoTitle", resourceCulture);
            }
        }

        public static string DisallowNestingOfPatternUndoTitle {
            get {
                return ResourceManager.GetString("DisallowNestingOfPatternUndoTitle", resourceCulture);
            }
        }

        public static string DuplicatePattern {
            get {
                return ResourceManager.GetString("DuplicatePattern", resourceCulture);
            }
        }

        public static string DuplicatePatternArray {
            get {
                return ResourceManager.GetString("DuplicatePatternArray", resourceCulture);
            }
        }

        public static string DuplicatePatterns {
            get {
                return ResourceManager.GetString("DuplicatePatterns", resourceCulture);
            }
        }

        public static string EditPattern {
            get {
                return ResourceManager.GetString("EditPattern", resourceCulture);
            }
        }

        public static string EditPatterns {
            get {
                return ResourceManager.GetString("EditPatterns", resourceCulture);
            }
        }

        public static string EnforceMaterialOnPattern {
            get {
                return ResourceManager.GetString("EnforceMaterialOnPattern", resourceCulture);
            }
        }

        public static string EnforceMaterialOnPatterns {
            get {
                return ResourceManager.GetString("EnforceMaterialOnPatterns", resourceCulture);
            }
        }

        public static string EnforceQuotasOnPattern {
            get {
                return ResourceManager.GetString("EnforceQuotasOnPattern", resourceCulture);
            }
        }

        public static string EnforceQuotasOnPatterns {
            get {
                return ResourceManager.GetString("EnforceQuotasOnPatterns", resourceCulture);
            }
        }

        public static string ExtractingPatterns {
            get {
                return ResourceManager.GetString("ExtractingPatterns", resourceCulture);
            }
        }

        public static string ExtractPatternHasCopiesConfirmation {
            get {
                return ResourceManager.GetString("ExtractPatternHasCopiesConfirmation", resourceCulture);
            }
        }

        public static string ExtractPatternHasCopiesPermissionDenied {
            get {
                return ResourceManager.GetString("ExtractPatternHasCopiesPermissionDenied", resourceCulture);
            }
        }

        public static string ExtractPatterns {
            get {
                return ResourceManager.GetString("ExtractPatterns", resourceCulture);
            }
        }

        public static string ExtractPatternsReportDescription {
            get {
                return ResourceManager.GetString("ExtractPatternsReportDescription", resourceCulture);
            }
        }

        public static string ExtractPatternsReportTitle {
            get {
                return ResourceManager.GetString("ExtractPatternsReportTitle", resourceCulture);
            }
        }

        public static string FilterHeight {
            get {
                return ResourceManager.GetString("FilterHeight", resourceCulture);
            }
        }

        public static string FilterRotation {
            get {
                return ResourceManager.GetString("FilterRotation", resourceCulture);
            }
        }

        public static string FilterTool {
            get {
                return ResourceManager.GetString("FilterTool", resourceCulture);
            }
        }

        public static string FilterType {
            get {
                return ResourceManager.GetString("FilterType", resourceCulture);
            }
        }

        public static string Flip {
            get {
                return ResourceManager.GetString("Flip", resourceCulture);
            }
        }

        public static string FlipPatternsTitle {
            get {
                return ResourceManager.GetString("FlipPatternsTitle", resourceCulture);
            }
        }

        public static string FlipPatternTitle {
            get {
                return ResourceManager.GetString("FlipPatternTitle", resourceCulture);
            }
        }

        public static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }

        public static string IgnoreMaterialOnPattern {
            get {
                return ResourceManager.GetString("IgnoreMaterialOnPattern", resourceCulture);
            }
        }

        public static string IgnoreMaterialOnPatterns {
            get {
                return ResourceManager.GetString("IgnoreMaterialOnPatterns", resourceCulture);
            }
        }

        public static string IgnoreQuotasOnPattern {
            get {
                return ResourceManager.GetString("IgnoreQuotasOnPattern", resourceCulture);
            }
        }

        public static string IgnoreQuotasOnPatterns {
            get {
                return ResourceManager.GetString("IgnoreQuotasOnPatterns", resourceCulture);
            }
        }

        public static string ImportDigitizedPattern {
            get {
                return ResourceManager.GetString("ImportDigitizedPattern", resourceCulture);
            }
        }

        public static string ImportNewPatterns {
            get {
                return ResourceManager.GetString("ImportNewPatterns", resourceCulture);
            }
        }

        public static string ImportPattern {
            get {
                return ResourceManager.GetString("ImportPattern", resourceCulture);
            }
        }

        public static string ImportPatterns {
            get {
                return ResourceManager.GetString("ImportPatterns", resourceCulture);
            }
        }

        public static string ImportRevolverPatterns {
            get {
                return ResourceManager.GetString("ImportRevolverPatterns", resourceCulture);
            }
        }

        public static string ImportSlicedPatterns {
            get {
                return ResourceManager.GetString("ImportSlicedPatterns", resourceCulture);
            }
        }

        public static string InitialCopyRotationChanged {
            get {
                return ResourceManager.GetString("InitialCopyRotationChanged", resourceCulture);
            }
        }

        public static string InvertPatternSelectionReportDescription {
            get {
                return ResourceManager.GetString("InvertPatternSelectionReportDescription", resourceCulture);
            }
        }

        public static string InvertPatternSelectionReportTitle {
            get {
                return ResourceManager.GetString("InvertPatternSelectionReportTitle", resourceCulture);
            }
        }

        public static string InvertSelection {
            get {
                return ResourceManager.GetString("InvertSelection", resourceCulture);
            }
        }

        public static string MaterialsUpdated {
            get {
                return ResourceManager.GetString("MaterialsUpdated", resourceCulture);
            }
        }

        public static string MaximumDiameter {
            get {
                return ResourceManager.GetString("MaximumDiameter", resourceCulture);
            }
        }

        public static string MinimumDiameter {
            get {
                return ResourceManager.GetString("MinimumDiameter", resourceCulture);
            }
        }

        public static string MirrorPattern {
            get {
                return ResourceManager.GetString("MirrorPattern", resourceCulture);
            }
        }

        public static string MirrorPatterns {
            get {
                return ResourceManager.GetString("MirrorPatterns", resourceCulture);
            }
        }

        public static string MismatchedDiametersWarning {
            get {
                return ResourceManager.GetString("MismatchedDiametersWarning", resourceCulture);
            }
        }

        public static string MismatchedDiametersWarningDetails {
            get {
                return ResourceManager.GetString("MismatchedDiametersWarningDetails", resourceCulture);
            }
        }

        public static string MisplacedCopiesDetail {
            get {
                return ResourceManager.GetString("MisplacedCopiesDetail", resourceCulture);
            }
        }

        public static string MisplacedCopiesHeader {
            get {
                return ResourceManager.GetString("MisplacedCopiesHeader", resourceCulture);
            }
        }

        public static string ModifyElementHeading {
            get {
                return ResourceManager.GetString("ModifyElementHeading", resourceCulture);
            }
        }

        public static string ModifyElementsHeading {
            get {
                return ResourceManager.GetString("ModifyElementsHeading", resourceCulture);
            }
        }

        public static string ModifyFillColors {
            get {
                return ResourceManager.GetString("ModifyFillColors", resourceCulture);
            }
        }

        public static string ModifyIfHeightIs {
            get {
                return ResourceManager.GetString("ModifyIfHeightIs", resourceCulture);
            }
        }

        public static string ModifyIfRotationIs {
            get {
                return ResourceManager.GetString("ModifyIfRotationIs", resourceCulture);
            }
        }

        public static string ModifyIfToolIs {
            get {
                return ResourceManager.GetString("ModifyIfToolIs", resourceCulture);
            }
        }

        public static string ModifyIfTypeIs {
            get {
                return ResourceManager.GetString("ModifyIfTypeIs", resourceCulture);
            }
        }

        public static string ModifyNotches {
            get {
                return ResourceManager.GetString("ModifyNotches", resourceCulture);
            }
        }

        public static string ModifyRegisterMarkerMaximumHelpText {
            get {
                return ResourceManager.GetString("ModifyRegisterMarkerMaximumHelpText", resourceCulture);
            }
        }

        public static string ModifyRegisterMarkerMinimumHelpText {
            get {
                return ResourceManager.GetString("ModifyRegisterMarkerMinimumHelpText", resourceCulture);
            }
        }

        public static string ModifyRegisterMarkers {
            get {
                return ResourceManager.GetString("ModifyRegisterMarkers", resourceCulture);
            }
        }

        public static string ModifyRegisterMarkersUndoDescription {
            get {
                return ResourceManager.GetString("ModifyRegisterMarkersUndoDescription", resourceCulture);
            }
        }

        public static string ModifyRegisterMarkersUndoTitle {
            get {
                return ResourceManager.GetString("ModifyRegisterMarkersUndoTitle", resourceCulture);
            }
        }

        public static string ModifyTextsAndBarcodes {
            get {
                return ResourceManager.GetString("ModifyTextsAndBarcodes", resourceCulture);
            }
        }

        public static string ModifyTool {
            get {
                return ResourceManager.GetString("ModifyTool", resourceCulture);
            }
        }

        public static string MovePattern {
            get {
                return ResourceManager.GetString("MovePattern", resourceCulture);
            }
        }

        public static string MovePatterns {
            get {
                return ResourceManager.GetString("MovePatterns", resourceCulture);
            }
        }

        public static string NewPattern {
            get {
                return ResourceManager.GetString("NewPattern", resourceCulture);
            }
        }

        public static string NewPatterns {
            get {
                return ResourceManager.GetString("NewPatterns", resourceCulture);
            }
        }

        public static string NewPatternsAdded {
            get {
                return ResourceManager.GetString("NewPatternsAdded", resourceCulture);
            }
        }

        public static string NewPatternsDescription {
            get {
                return ResourceManager.GetString("NewPatternsDescription", resourceCulture);
            }
        }

        public static string NoNotchesOnPatterns {
            get {
                return ResourceManager.GetString("NoNotchesOnPatterns", resourceCulture);
            }
        }

        public static string NoPatternsChanged {
            get {
                return ResourceManager.GetString("NoPatternsChanged", resourceCulture);
            }
        }

        public static string NoPatternsChangedNoNotches {
            get {
                return ResourceManager.GetString("NoPatternsChangedNoNotches", resourceCulture);
            }
        }

        public static string NoPatternsToImport {
            get {
                return ResourceManager.GetString("NoPatternsToImport", resourceCulture);
            }
        }

        public static string NoRegisterMarkersOnPattern {
            get {
                return ResourceManager.GetString("NoRegisterMarkersOnPattern", resourceCulture);
            }
        }

        public static string NoRotation {
            get {
                return ResourceManager.GetString("NoRotation", resourceCulture);
            }
        }

        public static string NoTextEntitiesOnPatterns {
            get {
                return ResourceManager.GetString("NoTextEntitiesOnPatterns", resourceCulture);
            }
        }

        public static string NumberOfCopies {
            get {
                return ResourceManager.GetString("NumberOfCopies", resourceCulture);
            }
        }

        public static string OptimizeCanceled {
            get {
                return ResourceManager.GetString("OptimizeCanceled", resourceCulture);
            }
        }

        public static string OptimizePattern {
            get {
                return ResourceManager.GetString("OptimizePattern", resourceCulture);
            }
        }

        public static string OptimizePatterns {
            get {
                return ResourceManager.GetString("OptimizePatterns", resourceCulture);
            }
        }

        public static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }

        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }

        public static string PastePattern {
            get {
                return ResourceManager.GetString("PastePattern", resourceCulture);
            }
        }

        public static string PastePatterns {
            get {
                return ResourceManager.GetString("PastePatterns", resourceCulture);
            }
        }

        public static string PatternGrade {
            get {
                return ResourceManager.GetString("PatternGrade", resourceCulture);
            }
        }

        public static string PatternsConstrainedByRotation {
            get {
                return ResourceManager.GetString("PatternsConstrainedByRotation", resourceCulture);
            }
        }

        public static string PatternsEnforcedByMaterial {
            get {
                return ResourceManager.GetString("PatternsEnforcedByMaterial", resourceCulture);
            }
        }

        public static string PatternsEnforcedByQuota {
            get {
                return ResourceManager.GetString("PatternsEnforcedByQuota", resourceCulture);
            }
        }

        public static string PatternsOptimized {
            get {
                return ResourceManager.GetString("PatternsOptimized", resourceCulture);
            }
        }

        public static string PatternsPreparedForTemplates {
            get {
                return ResourceManager.GetString("PatternsPreparedForTemplates", resourceCulture);
            }
        }

        public static string PatternsUnenforcedByMaterial {
            get {
                return ResourceManager.GetString("PatternsUnenforcedByMaterial", resourceCulture);
            }
        }

        public static string PatternsUnenforcedByQuota {
            get {
                return ResourceManager.GetString("PatternsUnenforcedByQuota", resourceCulture);
            }
        }

        public static string PatternsWereCombined {
            get {
                return ResourceManager.GetString("PatternsWereCombined", resourceCulture);
            }
        }

        public static string PatternsWereConstrained {
            get {
                return ResourceManager.GetString("PatternsWereConstrained", resourceCulture);
            }
        }

        public static string PatternsWereConstrainedByQuota {
            get {
                return ResourceManager.GetString("PatternsWereConstrainedByQuota", resourceCulture);
            }
        }

        public static string PatternsWereConstrainedByQuotaMultiplier {
            get {
                return ResourceManager.GetString("PatternsWereConstrainedByQuotaMultiplier", resourceCulture);
            }
        }

        public static string PatternsWereCopied {
            get {
                return ResourceManager.GetString("PatternsWereCopied", resourceCulture);
            }
        }

        public static string PatternsWereCut {
            get {
                return ResourceManager.GetString("PatternsWereCut", resourceCulture);
            }
        }

        public static string PatternsWereDuplicated {
            get {
                return ResourceManager.GetString("PatternsWereDuplicated", resourceCulture);
            }
        }

        public static string PatternsWereFlippedAxis {
            get {
                return ResourceManager.GetString("PatternsWereFlippedAxis", resourceCulture);
            }
        }

        public static string PatternsWereImported {
            get {
                return ResourceManager.GetString("PatternsWereImported", resourceCulture);
            }
        }

        public static string PatternsWereMirrored {
            get {
                return ResourceManager.GetString("PatternsWereMirrored", resourceCulture);
            }
        }

        public static string PatternsWereMoved {
            get {
                return ResourceManager.GetString("PatternsWereMoved", resourceCulture);
            }
        }

        public static string PatternsWereRemoved {
            get {
                return ResourceManager.GetString("PatternsWereRemoved", resourceCulture);
            }
        }

        public static string PatternsWereRotated {
            get {
                return ResourceManager.GetString("PatternsWereRotated", resourceCulture);
            }
        }

        public static string PatternsWereRotatedCentroid {
            get {
                return ResourceManager.GetString("PatternsWereRotatedCentroid", resourceCulture);
            }
        }

        public static string PatternsWereSelected {
            get {
                return ResourceManager.GetString("PatternsWereSelected", resourceCulture);
            }
        }

        public static string PatternsWereSelectedMarquee {
            get {
                return ResourceManager.GetString("PatternsWereSelectedMarquee", resourceCulture);
            }
        }

        public static string PatternWasDuplicatedIntoArray {
            get {
                return ResourceManager.GetString("PatternWasDuplicatedIntoArray", resourceCulture);
            }
        }

        public static string PatternWasEdited {
            get {
                return ResourceManager.GetString("PatternWasEdited", resourceCulture);
            }
        }

        public static string PlacementGroup {
            get {
                return ResourceManager.GetString("PlacementGroup", resourceCulture);
            }
        }

        public static string PlacementGroupAdded {
            get {
                return ResourceManager.GetString("PlacementGroupAdded", resourceCulture);
            }
        }

        public static string PlacementGroupChanged {
            get {
                return ResourceManager.GetString("PlacementGroupChanged", resourceCulture);
            }
        }

        public static string PlacementGroupRemoved {
            get {
                return ResourceManager.GetString("PlacementGroupRemoved", resourceCulture);
            }
        }

        public static string PrepareTemplatePattern {
            get {
                return ResourceManager.GetString("PrepareTemplatePattern", resourceCulture);
            }
        }

        public static string PrepareTemplatePatterns {
            get {
                return ResourceManager.GetString("PrepareTemplatePatterns", resourceCulture);
            }
        }

        public static string ProjectEditor {
            get {
                return ResourceManager.GetString("ProjectEditor", resourceCulture);
            }
        }

        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }

        public static string RemoveCopies {
            get {
                return ResourceManager.GetString("RemoveCopies", resourceCulture);
            }
        }

        public static string RemoveCopy {
            get {
                return ResourceManager.GetString("RemoveCopy", resourceCulture);
            }
        }

        public static string RemovePattern {
            get {
                return ResourceManager.GetString("RemovePattern", resourceCulture);
            }
        }

        public static string RemovePatterns {
            get {
                return ResourceManager.GetString("RemovePatterns", resourceCulture);
            }
        }

        public static string RemoveTool {
            get {
                return ResourceManager.GetString("RemoveTool", resourceCulture);
            }
        }

        public static string RenamePattern {
            get {
                return ResourceManager.GetString("RenamePattern", resourceCulture);
            }
        }

        public static string RenamePatterns {
            get {
                return ResourceManager.GetString("RenamePatterns", resourceCulture);
            }
        }

        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }

        public static string ResetRotationOnPattern {
            get {
                return ResourceManager.GetString("ResetRotationOnPattern", resourceCulture);
            }
        }

        public static string ResetRotationOnPatterns {
            get {
                return ResourceManager.GetString("ResetRotationOnPatterns", resourceCulture);
            }
        }

        public static string RestrictedPermissions {
            get {
                return ResourceManager.GetString("RestrictedPermissions", resourceCulture);
            }
        }

        public static string RevolverPatternsWereImported {
            get {
                return ResourceManager.GetString("RevolverPatternsWereImported", resourceCulture);
            }
        }

        public static string Rotate {
            get {
                return ResourceManager.GetString("Rotate", resourceCulture);
            }
        }

        public static string RotatePattern {
            get {
                return ResourceManager.GetString("RotatePattern", resourceCulture);
            }
        }

        public static string RotatePatternCenter {
            get {
                return ResourceManager.GetString("RotatePatternCenter", resourceCulture);
            }
        }

        public static string RotatePatternCentroid {
            get {
                return ResourceManager.GetString("RotatePatternCentroid", resourceCulture);
            }
        }

        public static string RotatePatterns {
            get {
                return ResourceManager.GetString("RotatePatterns", resourceCulture);
            }
        }

        public static string RotatePatternsCenter {
            get {
                return ResourceManager.GetString("RotatePatternsCenter", resourceCulture);
            }
        }

        public static string RotatePatternsCentroid {
            get {
                return ResourceManager.GetString("RotatePatternsCentroid", resourceCulture);
            }
        }

        public static string RotationOfPatternsReset {
            get {
                return ResourceManager.GetString("RotationOfPatternsReset", resourceCulture);
            }
        }

        public static string RoundedCorners {
            get {
                return ResourceManager.GetString("RoundedCorners", resourceCulture);
            }
        }

        public static string ScalePattern {
            get {
                return ResourceManager.GetString("ScalePattern", resourceCulture);
            }
        }

        public static string ScalePatterns {
            get {
                return ResourceManager.GetString("ScalePatterns", resourceCulture);
            }
        }

        public static string ScaleSelected {
            get {
                return ResourceManager.GetString("ScaleSelected", resourceCulture);
            }
        }

        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }

        public static string SelectAllPatterns {
            get {
                return ResourceManager.GetString("SelectAllPatterns", resourceCulture);
            }
        }

        public static string SelectedPatternsRenamed {
            get {
                return ResourceManager.GetString("SelectedPatternsRenamed", resourceCulture);
            }
        }

        public static string SelectedPatternsRotated {
            get {
                return ResourceManager.GetString("SelectedPatternsRotated", resourceCulture);
            }
        }

        public static string SelectedPatternsScaled {
            get {
                return ResourceManager.GetString("SelectedPatternsScaled", resourceCulture);
            }
        }

        public static string SelectPattern {
            get {
                return ResourceManager.GetString("SelectPattern", resourceCulture);
            }
        }

        public static string SelectPatternMarquee {
            get {
                return ResourceManager.GetString("SelectPatternMarquee", resourceCulture);
            }
        }

        public static string SelectPatterns {
            get {
                return ResourceManager.GetString("SelectPatterns", resourceCulture);
            }
        }

        public static string SelectPatternsMarquee {
            get {
                return ResourceManager.GetString("SelectPatternsMarquee", resourceCulture);
            }
        }

        public static string SetPatternInitialCopyRotation {
            get {
                return ResourceManager.GetString("SetPatternInitialCopyRotation", resourceCulture);
            }
        }

        public static string SetPatternsInitialCopyRotation {
            get {
                return ResourceManager.GetString("SetPatternsInitialCopyRotation", resourceCulture);
            }
        }

        public static string SetPatternsNestabilityUndoDescription {
            get {
                return ResourceManager.GetString("SetPatternsNestabilityUndoDescription", resourceCulture);
            }
        }

        public static string SetPatternsNestabilityUndoHeader {
            get {
                return ResourceManager.GetString("SetPatternsNestabilityUndoHeader", resourceCulture);
            }
        }

        public static string ShowBarcodeText {
            get {
                return ResourceManager.GetString("ShowBarcodeText", resourceCulture);
            }
        }

        public static string SlicedPatternsWereImported {
            get {
                return ResourceManager.GetString("SlicedPatternsWereImported", resourceCulture);
            }
        }

        public static string TemplatesModifiedPatterns {
            get {
                return ResourceManager.GetString("TemplatesModifiedPatterns", resourceCulture);
            }
        }

        public static string ToolWasAdded {
            get {
                return ResourceManager.GetString("ToolWasAdded", resourceCulture);
            }
        }

        public static string ToolWasModified {
            get {
                return ResourceManager.GetString("ToolWasModified", resourceCulture);
            }
        }

        public static string ToolWasRemoved {
            get {
                return ResourceManager.GetString("ToolWasRemoved", resourceCulture);
            }
        }

        public static string UngroupPattern {
            get {
                return ResourceManager.GetString("UngroupPattern", resourceCulture);
            }
        }

        public static string UngroupPatterns {
            get {
                return ResourceManager.GetString("UngroupPatterns", resourceCulture);
            }
        }

        public static string UpdateMaterials {
            get {
                return ResourceManager.GetString("UpdateMaterials", resourceCulture);
            }
        }

        public static string Vertical {
            get {
                return ResourceManager.GetString("Vertical", resourceCulture);
            }
        }

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        public static string ZoomAll {
            get {
                return ResourceManager.GetString("ZoomAll", resourceCulture);
            }
        }

        public static string ZoomSelection {
            get {
                return ResourceManager.GetString("ZoomSelection", resourceCulture);
            }
        }

        public static string ZoomToCopies {
            get {
                return ResourceManager.GetString("ZoomToCopies", resourceCulture);
            }
        }
    }
}
