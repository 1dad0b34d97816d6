namespace Quaneren.Presentation.Core.Properties
{
    public partial class Resources
    {
        public static string ResetLabel => ResourceManager.GetString("ResetLabel", resourceCulture);

        public static string ResetLayout => ResourceManager.GetString("ResetLayout", resourceCulture);

        public static string ResetOffsetPresetsConfirmation => ResourceManager.GetString("ResetOffsetPresetsConfirmation", resourceCulture);

        public static string ResetPriorities => ResourceManager.GetString("ResetPriorities", resourceCulture);

        public static string Resolution => ResourceManager.GetString("Resolution", resourceCulture);

        public static string ResourcesString => ResourceManager.GetString("ResourcesString", resourceCulture);

        public static string ResourceType => ResourceManager.GetString("ResourceType", resourceCulture);

        public static string ResourceType1 => ResourceManager.GetString("ResourceType1", resourceCulture);

        public static string Results => ResourceManager.GetString("Results", resourceCulture);

        public static string ReturnLabel => ResourceManager.GetString("ReturnLabel", resourceCulture);

        public static string ReverseElementsUndoHeader => ResourceManager.GetString("ReverseElementsUndoHeader", resourceCulture);

        public static string ReverseLandscape => ResourceManager.GetString("ReverseLandscape", resourceCulture);

        public static string ReversePortrait => ResourceManager.GetString("ReversePortrait", resourceCulture);

        public static string ReverseTool => ResourceManager.GetString("ReverseTool", resourceCulture);

        public static string ReverseToolDescription => ResourceManager.GetString("ReverseToolDescription", resourceCulture);

        public static string Right => ResourceManager.GetString("Right", resourceCulture);

        public static string RightLabel => ResourceManager.GetString("RightLabel", resourceCulture);

        public static string Rotate180Label => ResourceManager.GetString("Rotate180Label", resourceCulture);

        public static string Rotate180ToolTip => ResourceManager.GetString("Rotate180ToolTip", resourceCulture);

        public static string RotateAboutCentroidsLabel => ResourceManager.GetString("RotateAboutCentroidsLabel", resourceCulture);

        public static string RotateCenter => ResourceManager.GetString("RotateCenter", resourceCulture);

        public static string RotatedElementsUndoHeader => ResourceManager.GetString("RotatedElementsUndoHeader", resourceCulture);

        public static string RotateLabel => ResourceManager.GetString("RotateLabel", resourceCulture);

        public static string RotateOptionsLabel => ResourceManager.GetString("RotateOptionsLabel", resourceCulture);

        public static string RotateTool => ResourceManager.GetString("RotateTool", resourceCulture);

        public static string RotateToolDescription => ResourceManager.GetString("RotateToolDescription", resourceCulture);

        public static string Rotation => ResourceManager.GetString("Rotation", resourceCulture);

        public static string RotationLabel => ResourceManager.GetString("RotationLabel", resourceCulture);

        public static string RoundCornersHeader => ResourceManager.GetString("RoundCornersHeader", resourceCulture);

        public static string RowsColonLabel => ResourceManager.GetString("RowsColonLabel", resourceCulture);

        public static string RowsLabel => ResourceManager.GetString("RowsLabel", resourceCulture);

        public static string Sampling => ResourceManager.GetString("Sampling", resourceCulture);

        public static string Saturation => ResourceManager.GetString("Saturation", resourceCulture);

        public static string Save => ResourceManager.GetString("Save", resourceCulture);

        public static string SaveAs => ResourceManager.GetString("SaveAs", resourceCulture);

        public static string SaveDescription => ResourceManager.GetString("SaveDescription", resourceCulture);

        public static string SaveLabel => ResourceManager.GetString("SaveLabel", resourceCulture);

        public static string SaveRevisions => ResourceManager.GetString("SaveRevisions", resourceCulture);

        public static string SaveRevisionsAs => ResourceManager.GetString("SaveRevisionsAs", resourceCulture);

        public static string Scale => ResourceManager.GetString("Scale", resourceCulture);

        public static string ScaledElementsUndoHeader => ResourceManager.GetString("ScaledElementsUndoHeader", resourceCulture);

        public static string ScaleDynamicEntities => ResourceManager.GetString("ScaleDynamicEntities", resourceCulture);

        public static string ScaleFactor => ResourceManager.GetString("ScaleFactor", resourceCulture);

        public static string ScaleLabel => ResourceManager.GetString("ScaleLabel", resourceCulture);

        public static string ScalePatternLocations => ResourceManager.GetString("ScalePatternLocations", resourceCulture);

        public static string ScalePatterns => ResourceManager.GetString("ScalePatterns", resourceCulture);

        public static string ScaleSelectorDescription => ResourceManager.GetString("ScaleSelectorDescription", resourceCulture);

        public static string ScaleSelectorTool => ResourceManager.GetString("ScaleSelectorTool", resourceCulture);

        public static string ScaleSelectorToolDescription => ResourceManager.GetString("ScaleSelectorToolDescription", resourceCulture);

        public static string ScaleSizeLabel => ResourceManager.GetString("ScaleSizeLabel", resourceCulture);

        public static string ScaleTo => ResourceManager.GetString("ScaleTo", resourceCulture);

        public static string ScaleTool => ResourceManager.GetString("ScaleTool", resourceCulture);

        public static string ScaleToolDescription => ResourceManager.GetString("ScaleToolDescription", resourceCulture);

        public static string ScaleUponCompletionLabel => ResourceManager.GetString("ScaleUponCompletionLabel", resourceCulture);

        public static string ScaleXAndYTogether => ResourceManager.GetString("ScaleXAndYTogether", resourceCulture);

        public static string Scaling => ResourceManager.GetString("Scaling", resourceCulture);

        public static string ScalingOptions => ResourceManager.GetString("ScalingOptions", resourceCulture);

        public static string ScalingOptionsLabel => ResourceManager.GetString("ScalingOptionsLabel", resourceCulture);

        public static string Scapos => ResourceManager.GetString("Scapos", resourceCulture);

        public static string ScaposPlaidRequiresHorizontal => ResourceManager.GetString("ScaposPlaidRequiresHorizontal", resourceCulture);

        public static string Seam => ResourceManager.GetString("Seam", resourceCulture);

        public static string SeamAllowance => ResourceManager.GetString("SeamAllowance", resourceCulture);

        public static string SeamAllowances => ResourceManager.GetString("SeamAllowances", resourceCulture);

        public static string SeamLabel => ResourceManager.GetString("SeamLabel", resourceCulture);

        public static string SeamSelectorClearedUndoHeader => ResourceManager.GetString("SeamSelectorClearedUndoHeader", resourceCulture);

        public static string SeamSelectorPresetUndoHeader => ResourceManager.GetString("SeamSelectorPresetUndoHeader", resourceCulture);

        public static string SeamSelectorStyleUndoHeader => ResourceManager.GetString("SeamSelectorStyleUndoHeader", resourceCulture);

        public static string SeamSelectorToElements => ResourceManager.GetString("SeamSelectorToElements", resourceCulture);

        public static string SeamSelectorTool => ResourceManager.GetString("SeamSelectorTool", resourceCulture);

        public static string SeamSelectorToolDescription => ResourceManager.GetString("SeamSelectorToolDescription", resourceCulture);

        public static string SeamSelectorWidthUndoHeader => ResourceManager.GetString("SeamSelectorWidthUndoHeader", resourceCulture);

        public static string SeamSettingsLabel => ResourceManager.GetString("SeamSettingsLabel", resourceCulture);

        public static string SeamTool => ResourceManager.GetString("SeamTool", resourceCulture);

        public static string SeamWidth => ResourceManager.GetString("SeamWidth", resourceCulture);

        public static string Search => ResourceManager.GetString("Search", resourceCulture);

        public static string SearchElements => ResourceManager.GetString("SearchElements", resourceCulture);

        public static string SearchForWithEllipsis => ResourceManager.GetString("SearchForWithEllipsis", resourceCulture);

        public static string SearchHistory => ResourceManager.GetString("SearchHistory", resourceCulture);

        public static string SearchOptions => ResourceManager.GetString("SearchOptions", resourceCulture);

        public static string SearchRecentProjectsPrompt => ResourceManager.GetString("SearchRecentProjectsPrompt", resourceCulture);

        public static string Secondary => ResourceManager.GetString("Secondary", resourceCulture);

        public static string SecondsLabel => ResourceManager.GetString("SecondsLabel", resourceCulture);

        public static string SecondsToolTip => ResourceManager.GetString("SecondsToolTip", resourceCulture);

        public static string SegmentLengthForCornerAngle => ResourceManager.GetString("SegmentLengthForCornerAngle", resourceCulture);

        public static string Segments => ResourceManager.GetString("Segments", resourceCulture);

        public static string Select => ResourceManager.GetString("Select", resourceCulture);

        public static string SelectAll => ResourceManager.GetString("SelectAll", resourceCulture);

        public static string SelectAllBy => ResourceManager.GetString("SelectAllBy", resourceCulture);

        public static string SelectAllNotches => ResourceManager.GetString("SelectAllNotches", resourceCulture);

        public static string SelectAllPatterns => ResourceManager.GetString("SelectAllPatterns", resourceCulture);

        public static string SelectAllPatternsReportDescription => ResourceManager.GetString("SelectAllPatternsReportDescription", resourceCulture);

        public static string SelectBasedOn => ResourceManager.GetString("SelectBasedOn", resourceCulture);

        public static string SelectedOffsetLabel => ResourceManager.GetString("SelectedOffsetLabel", resourceCulture);

        public static string SelectFiltered => ResourceManager.GetString("SelectFiltered", resourceCulture);

        public static string SelectFilteredDescription => ResourceManager.GetString("SelectFilteredDescription", resourceCulture);

        public static string SelectFolder => ResourceManager.GetString("SelectFolder", resourceCulture);

        public static string SelectionModifiers => ResourceManager.GetString("SelectionModifiers", resourceCulture);

        public static string SelectNotch => ResourceManager.GetString("SelectNotch", resourceCulture);

        public static string SelectOneToAlign => ResourceManager.GetString("SelectOneToAlign", resourceCulture);

        public static string SelectorTool => ResourceManager.GetString("SelectorTool", resourceCulture);

        public static string SelectorToolDescription => ResourceManager.GetString("SelectorToolDescription", resourceCulture);

        public static string SelectPatternByMarqueeReportTitle => ResourceManager.GetString("SelectPatternByMarqueeReportTitle", resourceCulture);

        public static string SelectPatternsByMarqueeReportDescription => ResourceManager.GetString("SelectPatternsByMarqueeReportDescription", resourceCulture);

        public static string SelectPatternsByMarqueeReportTitle => ResourceManager.GetString("SelectPatternsByMarqueeReportTitle", resourceCulture);

        public static string SelectPatternsReportMultipleDescription => ResourceManager.GetString("SelectPatternsReportMultipleDescription", resourceCulture);

        public static string SelectPatternsReportSingleDescription => ResourceManager.GetString("SelectPatternsReportSingleDescription", resourceCulture);

        public static string SelectPoint => ResourceManager.GetString("SelectPoint", resourceCulture);

        public static string SeparateTermsByUsingAComma => ResourceManager.GetString("SeparateTermsByUsingAComma", resourceCulture);

        public static string SetAlignmentElement => ResourceManager.GetString("SetAlignmentElement", resourceCulture);

        public static string SetAlignmentTool => ResourceManager.GetString("SetAlignmentTool", resourceCulture);

        public static string SetAlignmentToolDescription => ResourceManager.GetString("SetAlignmentToolDescription", resourceCulture);

        public static string SetAlignmentUndoHeader => ResourceManager.GetString("SetAlignmentUndoHeader", resourceCulture);

        public static string SetAsRegisterMarker => ResourceManager.GetString("SetAsRegisterMarker", resourceCulture);

        public static string SetFiducial => ResourceManager.GetString("SetFiducial", resourceCulture);

        public static string SetLengthLabel => ResourceManager.GetString("SetLengthLabel", resourceCulture);

        public static string SetLengthTool => ResourceManager.GetString("SetLengthTool", resourceCulture);

        public static string SetLengthToolDescription => ResourceManager.GetString("SetLengthToolDescription", resourceCulture);

        public static string SetLengthUndoHeader => ResourceManager.GetString("SetLengthUndoHeader", resourceCulture);

        public static string SetOriginTool => ResourceManager.GetString("SetOriginTool", resourceCulture);

        public static string SetOriginToolDescription => ResourceManager.GetString("SetOriginToolDescription", resourceCulture);

        public static string Settings => ResourceManager.GetString("Settings", resourceCulture);

        public static string SettingsExportSuccessful => ResourceManager.GetString("SettingsExportSuccessful", resourceCulture);

        public static string SettingsImportSuccessful => ResourceManager.GetString("SettingsImportSuccessful", resourceCulture);

        public static string ShapeProperties => ResourceManager.GetString("ShapeProperties", resourceCulture);

        public static string ShortcutKeyA => ResourceManager.GetString("ShortcutKeyA", resourceCulture);

        public static string ShortcutKeyD => ResourceManager.GetString("ShortcutKeyD", resourceCulture);

        public static string ShortcutKeyR => ResourceManager.GetString("ShortcutKeyR", resourceCulture);

        public static string ShortestFeatureLength => ResourceManager.GetString("ShortestFeatureLength", resourceCulture);

        public static string Show => ResourceManager.GetString("Show", resourceCulture);

        public static string ShowNestEditorRulers => ResourceManager.GetString("ShowNestEditorRulers", resourceCulture);

        public static string ShowOriginal => ResourceManager.GetString("ShowOriginal", resourceCulture);

        public static string ShowPatternLabels => ResourceManager.GetString("ShowPatternLabels", resourceCulture);

        public static string ShowPatternNames => ResourceManager.GetString("ShowPatternNames", resourceCulture);

        public static string ShowPlacementGroups => ResourceManager.GetString("ShowPlacementGroups", resourceCulture);

        public static string ShowPlacementGroupsHeader => ResourceManager.GetString("ShowPlacementGroupsHeader", resourceCulture);

        public static string ShowText => ResourceManager.GetString("ShowText", resourceCulture);

        public static string ShowTextHeader => ResourceManager.GetString("ShowTextHeader", resourceCulture);

        public static string ShowUnlockDialog => ResourceManager.GetString("ShowUnlockDialog", resourceCulture);

        public static string SideLengthLabel => ResourceManager.GetString("SideLengthLabel", resourceCulture);

        public static string SideOptions => ResourceManager.GetString("SideOptions", resourceCulture);

        public static string SidesLabel => ResourceManager.GetString("SidesLabel", resourceCulture);

        public static string Simple => ResourceManager.GetString("Simple", resourceCulture);

        public static string SimpleOptimization => ResourceManager.GetString("SimpleOptimization", resourceCulture);

        public static string SimpleOptimizationExplanationDisclaimer => ResourceManager.GetString("SimpleOptimizationExplanationDisclaimer", resourceCulture);

        public static string SimpleOptimizationExplanationSteps => ResourceManager.GetString("SimpleOptimizationExplanationSteps", resourceCulture);

        public static string SimplePatternNesterOptionsView_Option => ResourceManager.GetString("SimplePatternNesterOptionsView_Option", resourceCulture);

        public static string SimplePatternNesterOptionsView_Stacking => ResourceManager.GetString("SimplePatternNesterOptionsView_Stacking", resourceCulture);

        public static string SimplePatternNesterOptionsWindow_QuanerenOrganizerOptions => ResourceManager.GetString("SimplePatternNesterOptionsWindow_QuanerenOrganizerOptions", resourceCulture);

        public static string SingleAndEvenlySpacedOptions => ResourceManager.GetString("SingleAndEvenlySpacedOptions", resourceCulture);

        public static string SingleNotchTool => ResourceManager.GetString("SingleNotchTool", resourceCulture);

        public static string SingleNotchToolDescription => ResourceManager.GetString("SingleNotchToolDescription", resourceCulture);

        public static string SizeLabel => ResourceManager.GetString("SizeLabel", resourceCulture);

        public static string Sizes => ResourceManager.GetString("Sizes", resourceCulture);

        public static string SlantLabel => ResourceManager.GetString("SlantLabel", resourceCulture);

        public static string SlantSeamStyleLabel => ResourceManager.GetString("SlantSeamStyleLabel", resourceCulture);

        public static string SlitLabel => ResourceManager.GetString("SlitLabel", resourceCulture);

        public static string SlitNotches => ResourceManager.GetString("SlitNotches", resourceCulture);

        public static string SlitNotchView_Depth => ResourceManager.GetString("SlitNotchView_Depth", resourceCulture);

        public static string SmallestCornerRadius => ResourceManager.GetString("SmallestCornerRadius", resourceCulture);

        public static string SmoothElements => ResourceManager.GetString("SmoothElements", resourceCulture);

        public static string Smoothing => ResourceManager.GetString("Smoothing", resourceCulture);

        public static string Snooping => ResourceManager.GetString("Snooping", resourceCulture);

        public static string SoftCorners => ResourceManager.GetString("SoftCorners", resourceCulture);

        public static string SolidColor => ResourceManager.GetString("SolidColor", resourceCulture);

        public static string SpacingLabel => ResourceManager.GetString("SpacingLabel", resourceCulture);

        public static string SpacingLessThanRequired => ResourceManager.GetString("SpacingLessThanRequired", resourceCulture);

        public static string SpacingRequirements => ResourceManager.GetString("SpacingRequirements", resourceCulture);

        public static string SpatialGrid => ResourceManager.GetString("SpatialGrid", resourceCulture);

        public static string Spline => ResourceManager.GetString("Spline", resourceCulture);

        public static string SplineCreationTool => ResourceManager.GetString("SplineCreationTool", resourceCulture);

        public static string SplineCreationToolDescription => ResourceManager.GetString("SplineCreationToolDescription", resourceCulture);

        public static string SplineLengthExceedsMaximum => ResourceManager.GetString("SplineLengthExceedsMaximum", resourceCulture);

        public static string SplinePropertiesLabel => ResourceManager.GetString("SplinePropertiesLabel", resourceCulture);

        public static string SplineReplaceLabel => ResourceManager.GetString("SplineReplaceLabel", resourceCulture);

        public static string SplineReplaceTool => ResourceManager.GetString("SplineReplaceTool", resourceCulture);

        public static string SplineReplaceToolDescription => ResourceManager.GetString("SplineReplaceToolDescription", resourceCulture);

        public static string SplineReplaceUndoHeader => ResourceManager.GetString("SplineReplaceUndoHeader", resourceCulture);

        public static string Splines_Beziers => ResourceManager.GetString("Splines_Beziers", resourceCulture);

        public static string SpreadMethod => ResourceManager.GetString("SpreadMethod", resourceCulture);

        public static string SquareCentimetersLabel => ResourceManager.GetString("SquareCentimetersLabel", resourceCulture);

        public static string SquareCentimetersToolTip => ResourceManager.GetString("SquareCentimetersToolTip", resourceCulture);

        public static string SquareFeetLabel => ResourceManager.GetString("SquareFeetLabel", resourceCulture);

        public static string SquareFeetToolTip => ResourceManager.GetString("SquareFeetToolTip", resourceCulture);

        public static string SquareInchesLabel => ResourceManager.GetString("SquareInchesLabel", resourceCulture);

        public static string SquareInchesToolTip => ResourceManager.GetString("SquareInchesToolTip", resourceCulture);

        public static string SquareLabel => ResourceManager.GetString("SquareLabel", resourceCulture);

        public static string SquareMetersLabel => ResourceManager.GetString("SquareMetersLabel", resourceCulture);

        public static string SquareMetersToolTip => ResourceManager.GetString("SquareMetersToolTip", resourceCulture);

        public static string SquareMillimetersLabel => ResourceManager.GetString("SquareMillimetersLabel", resourceCulture);

        public static string SquareMillimetersToolTip => ResourceManager.GetString("SquareMillimetersToolTip", resourceCulture);

        public static string SquareYardsLabel => ResourceManager.GetString("SquareYardsLabel", resourceCulture);

        public static string SquareYardsToolTip => ResourceManager.GetString("SquareYardsToolTip", resourceCulture);

        public static string StandardExtendTrim => ResourceManager.GetString("StandardExtendTrim", resourceCulture);

        public static string Start => ResourceManager.GetString("Start", resourceCulture);

        public static string StartAndEnd => ResourceManager.GetString("StartAndEnd", resourceCulture);

        public static string StartAngleLabel => ResourceManager.GetString("StartAngleLabel", resourceCulture);

        public static string StartElement => ResourceManager.GetString("StartElement", resourceCulture);

        public static string StartElementToolDescription => ResourceManager.GetString("StartElementToolDescription", resourceCulture);

        public static string StartElementUndoHeader => ResourceManager.GetString("StartElementUndoHeader", resourceCulture);

        public static string StartFrom => ResourceManager.GetString("StartFrom", resourceCulture);

        public static string StartHandle => ResourceManager.GetString("StartHandle", resourceCulture);

        public static string StartLabel => ResourceManager.GetString("StartLabel", resourceCulture);

        public static string StartOfPerimeter => ResourceManager.GetString("StartOfPerimeter", resourceCulture);

        public static string StartPoint => ResourceManager.GetString("StartPoint", resourceCulture);

        public static string StartStyle => ResourceManager.GetString("StartStyle", resourceCulture);

        public static string StateWatcher_ID => ResourceManager.GetString("StateWatcher_ID", resourceCulture);

        public static string StayConnected => ResourceManager.GetString("StayConnected", resourceCulture);

        public static string Steps => ResourceManager.GetString("Steps", resourceCulture);

        public static string StopLabel => ResourceManager.GetString("StopLabel", resourceCulture);

        public static string StripeOffsetMustBeLessThanEdgeSpacing => ResourceManager.GetString("StripeOffsetMustBeLessThanEdgeSpacing", resourceCulture);

        public static string Stroke => ResourceManager.GetString("Stroke", resourceCulture);

        public static string StrokeThickness => ResourceManager.GetString("StrokeThickness", resourceCulture);

        public static string Style => ResourceManager.GetString("Style", resourceCulture);

        public static string StyleLabel => ResourceManager.GetString("StyleLabel", resourceCulture);

        public static string SupportEmail => ResourceManager.GetString("SupportEmail", resourceCulture);

        public static string Sweep => ResourceManager.GetString("Sweep", resourceCulture);

        public static string SweepAngle => ResourceManager.GetString("SweepAngle", resourceCulture);

        public static string SweepLabel => ResourceManager.GetString("SweepLabel", resourceCulture);

        public static string SystemTheme => ResourceManager.GetString("SystemTheme", resourceCulture);

        public static string TakingOfPictureCancelled => ResourceManager.GetString("TakingOfPictureCancelled", resourceCulture);

        public static string Tangent => ResourceManager.GetString("Tangent", resourceCulture);

        public static string TangentGuideTool => ResourceManager.GetString("TangentGuideTool", resourceCulture);

        public static string TangentGuideToolDescription => ResourceManager.GetString("TangentGuideToolDescription", resourceCulture);

        public static string TargetBinding => ResourceManager.GetString("TargetBinding", resourceCulture);

        public static string TeeLabel => ResourceManager.GetString("TeeLabel", resourceCulture);

        public static string TemplatesName => ResourceManager.GetString("TemplatesName", resourceCulture);

        public static string Text => ResourceManager.GetString("Text", resourceCulture);

        public static string TextCreationTool => ResourceManager.GetString("TextCreationTool", resourceCulture);

        public static string TextCreationToolDescription => ResourceManager.GetString("TextCreationToolDescription", resourceCulture);

        public static string TextEntity => ResourceManager.GetString("TextEntity", resourceCulture);

        public static string TextLabel => ResourceManager.GetString("TextLabel", resourceCulture);

        public static string TextOptions => ResourceManager.GetString("TextOptions", resourceCulture);

        public static string TextPropertiesLabel => ResourceManager.GetString("TextPropertiesLabel", resourceCulture);

        public static string TextTool => ResourceManager.GetString("TextTool", resourceCulture);

        public static string TextWithBarcode => ResourceManager.GetString("TextWithBarcode", resourceCulture);

        public static string Theme => ResourceManager.GetString("Theme", resourceCulture);

        public static string Thickness => ResourceManager.GetString("Thickness", resourceCulture);

        public static string Thin => ResourceManager.GetString("Thin", resourceCulture);

        public static string ThinningOptionsLabel => ResourceManager.GetString("ThinningOptionsLabel", resourceCulture);

        public static string ThinningTolerance => ResourceManager.GetString("ThinningTolerance", resourceCulture);

        public static string ThinPoints => ResourceManager.GetString("ThinPoints", resourceCulture);

        public static string ThinPointsHeader => ResourceManager.GetString("ThinPointsHeader", resourceCulture);

        public static string ThinPointsInstructionLabel => ResourceManager.GetString("ThinPointsInstructionLabel", resourceCulture);

        public static string ThinPointsLabel => ResourceManager.GetString("ThinPointsLabel", resourceCulture);

        public static string ThinPointsTool => ResourceManager.GetString("ThinPointsTool", resourceCulture);

        public static string ThinPointsToolDescription => ResourceManager.GetString("ThinPointsToolDescription", resourceCulture);
    }
}
