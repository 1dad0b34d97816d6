#pragma warning disable CS1573
namespace Quaneren.Presentation.Core.Themes
{
    using System.ComponentModel;
    using System.Windows;

	/// <summary>
	/// GeneratedCodeAttribute marks every member as tool-produced, and code analysis and coverage
	/// tools read it to skip or tag them. Because the class is static, it can't be instantiated or
	/// derived from, and its only state is the set of cached key fields. typeof(AssetResourceKeys)
	/// is the single anchor type every key is built with. A ComponentResourceKey reports its
	/// assembly from that anchor type, so moving this class to another assembly changes where the
	/// theme lookups for all of its keys are directed.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Quaneren Theme Editor", "1.0")]
    public static class AssetResourceKeys
    {
        /// <summary>
        /// Cache for EditorBackground. It is null until the property is first read and then holds
        /// the single key that property hands out from then on. It is typed ComponentResourceKey
        /// while the property returns ResourceKey, so callers see only the base type. Every field
        /// below follows this same lifecycle, and each is written only by its matching property.
        /// </summary>
        private static ComponentResourceKey _editorBackground;
        /// <summary>
        /// Cache for FocusBackground, which is built with the id "FocusBackground" and is the only
        /// key reported under the "Focus" category.
        /// </summary>
        private static ComponentResourceKey _focusBackground;
        /// <summary>
        /// The three notch-diagram caches that follow back properties grouped under the "Automatic
        /// Cleanup" category. That category string is metadata only and never becomes part of the
        /// key.
        /// </summary>
        private static ComponentResourceKey _notchDiagramArrowBrush;
        /// <summary>
        /// Each notch-diagram cache is independent, so reading NotchDiagramNotchBrush allocates
        /// only this field's key and leaves the arrow and perimeter fields untouched.
        /// </summary>
        private static ComponentResourceKey _notchDiagramNotchBrush;
        private static ComponentResourceKey _notchDiagramPerimeterBrush;
        /// <summary>
        /// Pattern-editor caches run from here through the start-handle stroke brush, 21 in all.
        /// Their properties all carry the "PatternEditor" category and use ids equal to their
        /// property names.
        /// </summary>
        private static ComponentResourceKey _patternEditorBreakHandleFillBrush;
        private static ComponentResourceKey _patternEditorBreakHandleStrokeBrush;
        private static ComponentResourceKey _patternEditorDisplayLineStrokeBrush;
        private static ComponentResourceKey _patternEditorEndHandleFillBrush;
        private static ComponentResourceKey _patternEditorEndHandleStrokeBrush;
        private static ComponentResourceKey _patternEditorFiducialBrush;
        /// <summary>
        /// Several caches in this run back properties named with Color instead of Brush. The field
        /// type is still the same ComponentResourceKey, so the key never fixes what kind of value
        /// the dictionary stores.
        /// </summary>
        private static ComponentResourceKey _patternEditorGridLabelAlternateColor;
        private static ComponentResourceKey _patternEditorGridLabelColor;
        private static ComponentResourceKey _patternEditorGridLineColor;
        /// <summary>
        /// The grid-origin cache is separate from the origin center, origin line and origin stroke
        /// caches further down. Each is its own dictionary entry, and defining one doesn't supply
        /// the others.
        /// </summary>
        private static ComponentResourceKey _patternEditorGridOriginColor;
        private static ComponentResourceKey _patternEditorGuideLineStrokeBrush;
        private static ComponentResourceKey _patternEditorMasterFiducialBrush;
        private static ComponentResourceKey _patternEditorMeasureLineStrokeBrush;
        private static ComponentResourceKey _patternEditorMeasureTextForeground;
        private static ComponentResourceKey _patternEditorOriginCenterBrush;
        private static ComponentResourceKey _patternEditorOriginLineStrokeBrush;
        private static ComponentResourceKey _patternEditorOriginStrokeBrush;
        private static ComponentResourceKey _patternEditorPointHandleFillBrush;
        private static ComponentResourceKey _patternEditorPointHandleStrokeBrush;
        private static ComponentResourceKey _patternEditorStartHandleFillBrush;
        private static ComponentResourceKey _patternEditorStartHandleStrokeBrush;
        /// <summary>
        /// Preview-image caches: two keys, for the background and the border brush, both under the
        /// "PreviewImage" category.
        /// </summary>
        private static ComponentResourceKey _previewImageBackground;
        private static ComponentResourceKey _previewImageBorderBrush;
        /// <summary>
        /// Project-brush caches start here and end at the plotting-visual recut key. At 23 entries,
        /// this is the largest group sharing one category, "ProjectBrush".
        /// </summary>
        private static ComponentResourceKey _projectBrushBackground;
        private static ComponentResourceKey _projectBrushDisabled;
        private static ComponentResourceKey _projectBrushBoxPerimeter;
        private static ComponentResourceKey _projectBrushCentermark;
        private static ComponentResourceKey _projectBrushFiducial;
        private static ComponentResourceKey _projectBrushHidePerimeter;
        private static ComponentResourceKey _projectBrushMasterFiducial;
        /// <summary>
        /// The material flaw and material stripe caches sit next to the nest area and nest bite
        /// line caches. Their order has no effect, because no property reads any field but its own.
        /// </summary>
        private static ComponentResourceKey _projectBrushMaterialFlawStroke;
        private static ComponentResourceKey _projectBrushMaterialStripeLine;
        private static ComponentResourceKey _projectBrushNestAreaLine;
        private static ComponentResourceKey _projectBrushNestBiteLine;
        private static ComponentResourceKey _projectBrushPlacementGroupFill;
        private static ComponentResourceKey _projectBrushPlacementGroupForeground;
        private static ComponentResourceKey _projectBrushPlacementGroupStroke;
        private static ComponentResourceKey _projectBrushSpatialGridLine;
        /// <summary>
        /// The three pickup-label caches differ only by an id suffix: none, Current or Previous.
        /// Because the ResourceId strings differ, each one is a separate dictionary entry.
        /// </summary>
        private static ComponentResourceKey _projectBrushPickupLabelForeground;
        private static ComponentResourceKey _projectBrushPickupLabelCurrentForeground;
        private static ComponentResourceKey _projectBrushPickupLabelPreviousForeground;
        /// <summary>
        /// Five plotting-visual caches follow, one per state word in their ids: Waiting, Started,
        /// Finished, RecutHovered and Recut. This class only provides the keys and picks none of
        /// them itself.
        /// </summary>
        private static ComponentResourceKey _projectBrushPlottingVisualWaiting;
        private static ComponentResourceKey _projectBrushPlottingVisualStarted;
        private static ComponentResourceKey _projectBrushPlottingVisualFinished;
        private static ComponentResourceKey _projectBrushPlottingVisualRecutHovered;
        private static ComponentResourceKey _projectBrushPlottingVisualRecut;
        /// <summary>
        /// Selection-marquee fill and stroke caches, both under the "SelectionMarquee" category.
        /// </summary>
        private static ComponentResourceKey _selectionMarqueeFill;
        private static ComponentResourceKey _selectionMarqueeStroke;
        /// <summary>
        /// Cache for StatusBarSeparatorBackground, under the "StatusBar" category. That category
        /// string differs from "UniformStatusBarButton", which the status-bar-button group further
        /// down uses.
        /// </summary>
        private static ComponentResourceKey _statusBarSeparatorBackground;
        /// <summary>
        /// The "Common" run starts here and continues through the low-priority element background,
        /// 14 caches in all. It mixes keys named for backgrounds, foregrounds, colors and
        /// opacities, yet every key has the same type whatever value sits behind it.
        /// </summary>
        private static ComponentResourceKey _controlDisabledBackground;
        private static ComponentResourceKey _controlDisabledBorderBrush;
        private static ComponentResourceKey _controlDisabledForeground;
        /// <summary>
        /// Cache for ControlDisabledImageOpacity. Although its name suggests a number, it is an
        /// ordinary ComponentResourceKey like the brush keys around it.
        /// </summary>
        private static ComponentResourceKey _controlDisabledImageOpacity;
        private static ComponentResourceKey _controlDisabledAccentColor;
        private static ComponentResourceKey _controlNormalAccentColor;
        private static ComponentResourceKey _controlLowPriorityForeground;
        private static ComponentResourceKey _controlNormalForeground;
        private static ComponentResourceKey _controlStandoutForeground;
        private static ComponentResourceKey _controlHintTextForeground;
        private static ComponentResourceKey _backgroundInformationForeground;
        /// <summary>
        /// Cache for DropShadowOpacity, which is also under "Common" even though it sits away from
        /// the control-state caches.
        /// </summary>
        private static ComponentResourceKey _dropShadowOpacity;
        private static ComponentResourceKey _invalidForeground;
        private static ComponentResourceKey _lowPriorityElementBackground;
        /// <summary>
        /// Preferences caches under the "Misc" category. The suffixes 1 and 2 are part of the id
        /// strings, so "PreferencesBackground1" and "PreferencesBackground2" are two unrelated
        /// entries to the lookup.
        /// </summary>
        private static ComponentResourceKey _preferencesBackground1;
        private static ComponentResourceKey _preferencesBackground2;
        private static ComponentResourceKey _preferencesActionBarBackground;
        /// <summary>
        /// From here on, most caches belong to groups whose category string matches the property
        /// name prefix; for example, UniformActionBarMargin is under "UniformActionBar".
        /// </summary>
        private static ComponentResourceKey _uniformActionBarBackground;
        private static ComponentResourceKey _uniformActionBarBorderBrush;
        private static ComponentResourceKey _uniformActionBarBorderThickness;
        private static ComponentResourceKey _uniformActionBarMargin;
        /// <summary>
        /// Arrow-button caches for the hover, normal and press brush keys.
        /// </summary>
        private static ComponentResourceKey _uniformArrowButtonHoverBrush;
        private static ComponentResourceKey _uniformArrowButtonNormalBrush;
        private static ComponentResourceKey _uniformArrowButtonPressBrush;
        /// <summary>
        /// Border-style caches for the background and border brush.
        /// </summary>
        private static ComponentResourceKey _uniformBorderStyleBackground;
        private static ComponentResourceKey _uniformBorderStyleBorderBrush;
        /// <summary>
        /// Button caches: a background key and a border key for each of the hover, normal and
        /// pressed states, six in all.
        /// </summary>
        private static ComponentResourceKey _uniformButtonHoverBackground;
        private static ComponentResourceKey _uniformButtonHoverBorderBrush;
        private static ComponentResourceKey _uniformButtonNormalBackground;
        private static ComponentResourceKey _uniformButtonNormalBorderBrush;
        private static ComponentResourceKey _uniformButtonPressedBackground;
        private static ComponentResourceKey _uniformButtonPressedBorderBrush;
        /// <summary>
        /// Check-box caches, 15 in all. They cover the plain box and a switch variant, whose keys
        /// include thickness and corner-radius names alongside brushes.
        /// </summary>
        private static ComponentResourceKey _uniformCheckBoxBackground;
        private static ComponentResourceKey _uniformCheckBoxBorderBrush;
        private static ComponentResourceKey _uniformCheckBoxCheckedBorderBrush;
        private static ComponentResourceKey _uniformCheckBoxHoverBackground;
        private static ComponentResourceKey _uniformCheckBoxHoverBorderBrush;
        private static ComponentResourceKey _uniformCheckBoxSwitchBackground;
        private static ComponentResourceKey _uniformCheckBoxSwitchBorderBrush;
        /// <summary>
        /// Switch border thickness sits among the switch brush caches. It has a separate "On"
        /// counterpart further down whose id differs only by the inserted word On.
        /// </summary>
        private static ComponentResourceKey _uniformCheckBoxSwitchBorderThickness;
        private static ComponentResourceKey _uniformCheckBoxSwitchCornerRadius;
        private static ComponentResourceKey _uniformCheckBoxSwitchKnobFill;
        private static ComponentResourceKey _uniformCheckBoxSwitchKnobStroke;
        private static ComponentResourceKey _uniformCheckBoxSwitchKnobStrokeThickness;
        private static ComponentResourceKey _uniformCheckBoxSwitchOnBackground;
        private static ComponentResourceKey _uniformCheckBoxSwitchOnBorderBrush;
        private static ComponentResourceKey _uniformCheckBoxSwitchOnBorderThickness;
        /// <summary>
        /// Combo-box caches. The four item entries, from item background through highlight border
        /// thickness, report the separate "UniformComboBoxItem" category; the popup and press
        /// entries after them return to "UniformComboBox".
        /// </summary>
        private static ComponentResourceKey _uniformComboBoxBackground;
        private static ComponentResourceKey _uniformComboBoxBorderBrush;
        private static ComponentResourceKey _uniformComboBoxHoverBackground;
        private static ComponentResourceKey _uniformComboBoxHoverBorderBrush;
        /// <summary>
        /// First of the four combo-box item caches. Its properties use ids beginning with
        /// "UniformComboBoxItem".
        /// </summary>
        private static ComponentResourceKey _uniformComboBoxItemBackground;
        private static ComponentResourceKey _uniformComboBoxItemHighlightBackground;
        private static ComponentResourceKey _uniformComboBoxItemHighlightBorderBrush;
        private static ComponentResourceKey _uniformComboBoxItemHighlightBorderThickness;
        private static ComponentResourceKey _uniformComboBoxPopupBackground;
        private static ComponentResourceKey _uniformComboBoxPopupBorderBrush;
        private static ComponentResourceKey _uniformComboBoxPressBackground;
        private static ComponentResourceKey _uniformComboBoxPressBorderBrush;
        /// <summary>
        /// Context-menu background and border caches.
        /// </summary>
        private static ComponentResourceKey _uniformContextMenuBackground;
        private static ComponentResourceKey _uniformContextMenuBorderBrush;
        /// <summary>
        /// Data-grid caches, 17 in all. Besides brushes, they include margin keys for columns and
        /// rows and a selection color key.
        /// </summary>
        private static ComponentResourceKey _uniformDataGridAlternatingRowBackground;
        private static ComponentResourceKey _uniformDataGridBackground;
        private static ComponentResourceKey _uniformDataGridBorderBrush;
        private static ComponentResourceKey _uniformDataGridColumnBackground;
        private static ComponentResourceKey _uniformDataGridColumnBorderBrush;
        /// <summary>
        /// Column margin cache. Its property is looked up like any brush key, and the stored value
        /// alone decides the margin.
        /// </summary>
        private static ComponentResourceKey _uniformDataGridColumnMargin;
        private static ComponentResourceKey _uniformDataGridHorizontalGridLinesBrush;
        private static ComponentResourceKey _uniformDataGridHyperlinkForeground;
        private static ComponentResourceKey _uniformDataGridRowBackground;
        private static ComponentResourceKey _uniformDataGridRowBorder;
        private static ComponentResourceKey _uniformDataGridRowMargin;
        private static ComponentResourceKey _uniformDataGridRowHoverBackground;
        private static ComponentResourceKey _uniformDataGridRowHoverBorder;
        private static ComponentResourceKey _uniformDataGridRowSelectedBackground;
        private static ComponentResourceKey _uniformDataGridRowSelectedBorder;
        /// <summary>
        /// The row selection color cache is separate from the row selected background and border
        /// caches, so a theme defining one leaves the others without an entry.
        /// </summary>
        private static ComponentResourceKey _uniformDataGridRowSelectionColor;
        private static ComponentResourceKey _uniformDataGridVerticalGridLinesBrush;
        /// <summary>
        /// Drag-indicator background and foreground caches.
        /// </summary>
        private static ComponentResourceKey _uniformDragIndicatorBackground;
        private static ComponentResourceKey _uniformDragIndicatorForeground;
        /// <summary>
        /// Expander caches. The header background and header border brush fields back properties
        /// whose id strings leave out the word Header.
        /// </summary>
        private static ComponentResourceKey _uniformExpanderArrowHoverBrush;
        private static ComponentResourceKey _uniformExpanderArrowNormalBrush;
        /// <summary>
        /// Cache for UniformExpanderHeaderBackground, whose key is built with the id
        /// "UniformExpanderBackground", not the property name.
        /// </summary>
        private static ComponentResourceKey _uniformExpanderHeaderBackground;
        /// <summary>
        /// Cache for UniformExpanderHeaderBorderBrush, whose key id is
        /// "UniformExpanderBorderBrush". The header border thickness cache that follows keeps
        /// Header in its id.
        /// </summary>
        private static ComponentResourceKey _uniformExpanderHeaderBorderBrush;
        private static ComponentResourceKey _uniformExpanderHeaderBorderThickness;
        private static ComponentResourceKey _uniformExpanderHoverBorderBrush;
        /// <summary>
        /// Grid-splitter background, border and hover border caches.
        /// </summary>
        private static ComponentResourceKey _uniformGridSplitterBackground;
        private static ComponentResourceKey _uniformGridSplitterBorderBrush;
        private static ComponentResourceKey _uniformGridSplitterHoverBorderBrush;
        /// <summary>
        /// Heading caches: two for "UniformHeading" and three for "UniformHeadingBar". The field
        /// order interleaves them, which has no effect because each field is read independently.
        /// </summary>
        private static ComponentResourceKey _uniformHeadingBackground;
        private static ComponentResourceKey _uniformHeadingBarBackground;
        private static ComponentResourceKey _uniformHeadingBarBorderBrush;
        private static ComponentResourceKey _uniformHeadingBarBorderThickness;
        private static ComponentResourceKey _uniformHeadingBorderBrush;
        /// <summary>
        /// Cache for UniformHorizontalSeparatorStroke, whose id is
        /// "UniformHorizontalSeparatorLine1Stroke", not the property name.
        /// </summary>
        private static ComponentResourceKey _uniformHorizontalSeparatorStroke;
        /// <summary>
        /// List-box caches: three for the list itself and eight for its items, split across the
        /// "UniformListBox" and "UniformListBoxItem" categories.
        /// </summary>
        private static ComponentResourceKey _uniformListBoxBackground;
        private static ComponentResourceKey _uniformListBoxBorderBrush;
        private static ComponentResourceKey _uniformListBoxDragEnterBackground;
        private static ComponentResourceKey _uniformListBoxItemBackground;
        private static ComponentResourceKey _uniformListBoxItemBorderBrush;
        private static ComponentResourceKey _uniformListBoxItemHoverBackground;
        private static ComponentResourceKey _uniformListBoxItemHoverBorderBrush;
        private static ComponentResourceKey _uniformListBoxItemSelectedBackground;
        private static ComponentResourceKey _uniformListBoxItemSelectedBorderBrush;
        /// <summary>
        /// The selected-inactive background and border caches are separate entries from the
        /// selected ones above, so each state needs its own dictionary entry.
        /// </summary>
        private static ComponentResourceKey _uniformListBoxItemSelectedInactiveBackground;
        private static ComponentResourceKey _uniformListBoxItemSelectedInactiveBorderBrush;
        /// <summary>
        /// Menu-item highlight and separator brush caches.
        /// </summary>
        private static ComponentResourceKey _uniformMenuItemHighlightBrush;
        private static ComponentResourceKey _uniformMenuItemSeparatorBrush;
        /// <summary>
        /// Panel background, border brush and border thickness caches.
        /// </summary>
        private static ComponentResourceKey _uniformPanelBackground;
        private static ComponentResourceKey _uniformPanelBorderBrush;
        private static ComponentResourceKey _uniformPanelBorderThickness;
        /// <summary>
        /// Popup-button caches: three for the plain form and three with Embedded in the id, each
        /// set naming a border, hover and press key.
        /// </summary>
        private static ComponentResourceKey _uniformPopupButtonBorderBrush;
        private static ComponentResourceKey _uniformPopupButtonHoverBrush;
        private static ComponentResourceKey _uniformPopupButtonPressBrush;
        private static ComponentResourceKey _uniformPopupButtonEmbeddedBorderBrush;
        private static ComponentResourceKey _uniformPopupButtonEmbeddedHoverBrush;
        private static ComponentResourceKey _uniformPopupButtonEmbeddedPressBrush;
        /// <summary>
        /// Progress-bar caches, five in all, including two ids that mention animation.
        /// </summary>
        private static ComponentResourceKey _uniformProgressBarAnimationBackground;
        private static ComponentResourceKey _uniformProgressBarBackground;
        private static ComponentResourceKey _uniformProgressBarBorderBrush;
        private static ComponentResourceKey _uniformProgressBarForeground;
        /// <summary>
        /// The animated-fill indicator cache is distinct from the animation background cache at the
        /// start of this group; each is a separate id.
        /// </summary>
        private static ComponentResourceKey _uniformProgressBarIndicatorAnimatedFill;
        /// <summary>
        /// Radio-button background, border and hover border caches.
        /// </summary>
        private static ComponentResourceKey _uniformRadioButtonBackground;
        private static ComponentResourceKey _uniformRadioButtonBorderBrush;
        private static ComponentResourceKey _uniformRadioButtonHoverBorderBrush;
        /// <summary>
        /// Ribbon-button caches: seven under "UniformRibbonButton", then three for
        /// "UniformRibbonIconButton" and six for "UniformRibbonToggleButton".
        /// </summary>
        private static ComponentResourceKey _uniformRibbonButtonBackground;
        private static ComponentResourceKey _uniformRibbonButtonBorderBrush;
        private static ComponentResourceKey _uniformRibbonButtonHoverBackground;
        private static ComponentResourceKey _uniformRibbonButtonHoverBorderBrush;
        private static ComponentResourceKey _uniformRibbonButtonPressedBackground;
        private static ComponentResourceKey _uniformRibbonButtonPressedBorderBrush;
        private static ComponentResourceKey _uniformRibbonButtonPopupArrowBrush;
        /// <summary>
        /// Ribbon icon-button caches: one non-standard normal background and two important-state
        /// backgrounds.
        /// </summary>
        private static ComponentResourceKey _uniformRibbonIconButtonNonStandardNormalBackground;
        private static ComponentResourceKey _uniformRibbonIconButtonImportantHoverBackground;
        private static ComponentResourceKey _uniformRibbonIconButtonImportantPressedBackground;
        /// <summary>
        /// Ribbon toggle-button caches: a background and border brush for each of the checked,
        /// hover and pressed states.
        /// </summary>
        private static ComponentResourceKey _uniformRibbonToggleButtonCheckedBackground;
        private static ComponentResourceKey _uniformRibbonToggleButtonCheckedBorderBrush;
        private static ComponentResourceKey _uniformRibbonToggleButtonHoverBackground;
        private static ComponentResourceKey _uniformRibbonToggleButtonHoverBorderBrush;
        private static ComponentResourceKey _uniformRibbonToggleButtonPressedBackground;
        private static ComponentResourceKey _uniformRibbonToggleButtonPressedBorderBrush;
        /// <summary>
        /// Ruler caches for the background, border, mark stroke and target fill.
        /// </summary>
        private static ComponentResourceKey _uniformRulerBackground;
        private static ComponentResourceKey _uniformRulerBorderBrush;
        private static ComponentResourceKey _uniformRulerMarkStrokeBrush;
        private static ComponentResourceKey _uniformRulerTargetFillBrush;
        /// <summary>
        /// Scroll-bar caches, six in all: three for the arrows and three for the bar, each in a
        /// normal, drag and hover form.
        /// </summary>
        private static ComponentResourceKey _uniformScrollBarArrowBackground;
        private static ComponentResourceKey _uniformScrollBarArrowDragBackground;
        private static ComponentResourceKey _uniformScrollBarArrowHoverBackground;
        private static ComponentResourceKey _uniformScrollBarBackground;
        private static ComponentResourceKey _uniformScrollBarDragBackground;
        private static ComponentResourceKey _uniformScrollBarHoverBackground;
        /// <summary>
        /// Slider caches, 11 in all, covering the selection range, thumb states, tick and track.
        /// </summary>
        private static ComponentResourceKey _uniformSliderSelectionRangeBackground;
        private static ComponentResourceKey _uniformSliderSelectionRangeBorder;
        private static ComponentResourceKey _uniformSliderThumbBackground;
        private static ComponentResourceKey _uniformSliderThumbBorder;
        /// <summary>
        /// The thumb dragging caches sit between the plain thumb and thumb hover caches; each of
        /// the three states has a background and a border key.
        /// </summary>
        private static ComponentResourceKey _uniformSliderThumbDraggingBackground;
        private static ComponentResourceKey _uniformSliderThumbDraggingBorder;
        private static ComponentResourceKey _uniformSliderThumbHoverBackground;
        private static ComponentResourceKey _uniformSliderThumbHoverBorder;
        private static ComponentResourceKey _uniformSliderTickBackground;
        private static ComponentResourceKey _uniformSliderTrackBackground;
        private static ComponentResourceKey _uniformSliderTrackBorder;
        /// <summary>
        /// Splash-banner caches, including a backdrop background id that is separate from the
        /// banner background.
        /// </summary>
        private static ComponentResourceKey _uniformSplashBannerBackdropBackground;
        private static ComponentResourceKey _uniformSplashBannerBackground;
        private static ComponentResourceKey _uniformSplashBannerBorderBrush;
        /// <summary>
        /// Splash-banner border thickness cache, the only non-brush name in this group.
        /// </summary>
        private static ComponentResourceKey _uniformSplashBannerBorderThickness;
        /// <summary>
        /// Status-bar-button caches, seven in all: a border thickness beside background and
        /// border-brush pairs for the normal, hover and pressed states.
        /// </summary>
        private static ComponentResourceKey _uniformStatusBarButtonBackground;
        private static ComponentResourceKey _uniformStatusBarButtonBorderBrush;
        private static ComponentResourceKey _uniformStatusBarButtonBorderThickness;
        private static ComponentResourceKey _uniformStatusBarButtonHoverBackground;
        private static ComponentResourceKey _uniformStatusBarButtonHoverBorderBrush;
        private static ComponentResourceKey _uniformStatusBarButtonPressedBackground;
        private static ComponentResourceKey _uniformStatusBarButtonPressedBorderBrush;
        /// <summary>
        /// Tab-control caches (three), followed by tab-item caches (five), under separate
        /// categories.
        /// </summary>
        private static ComponentResourceKey _uniformTabControlBackground;
        private static ComponentResourceKey _uniformTabControlBorderBrush;
        private static ComponentResourceKey _uniformTabControlBorderThickness;
        private static ComponentResourceKey _uniformTabItemBackground;
        private static ComponentResourceKey _uniformTabItemBorderBrush;
        private static ComponentResourceKey _uniformTabItemHoverBorderBrush;
        private static ComponentResourceKey _uniformTabItemSelectedBackground;
        private static ComponentResourceKey _uniformTabItemSelectedBorderBrush;
        /// <summary>
        /// Text-box caches, nine in all. Two of them back invalid-text border keys that differ only
        /// by Focus versus Unfocused in the id.
        /// </summary>
        private static ComponentResourceKey _uniformTextBoxBackground;
        private static ComponentResourceKey _uniformTextBoxBorderBrush;
        /// <summary>
        /// The focused invalid-text border cache. Its unfocused partner is stored further down,
        /// after the range and readonly caches.
        /// </summary>
        private static ComponentResourceKey _uniformTextBoxFocusBorderInvalidTextBrush;
        private static ComponentResourceKey _uniformTextBoxRangeBackground;
        private static ComponentResourceKey _uniformTextBoxRangeMaskBackground;
        private static ComponentResourceKey _uniformTextBoxReadonlyBackground;
        private static ComponentResourceKey _uniformTextBoxReadonlyBorderBrush;
        private static ComponentResourceKey _uniformTextBoxRelativeCenterRangeBackground;
        private static ComponentResourceKey _uniformTextBoxUnfocusedBorderInvalidTextBrush;
        /// <summary>
        /// Cache for UniformVerticalSeparatorStroke. Like its horizontal counterpart, its id ends
        /// in "Line1Stroke".
        /// </summary>
        private static ComponentResourceKey _uniformVerticalSeparatorStroke;
        /// <summary>
        /// Warning background, border and foreground caches.
        /// </summary>
        private static ComponentResourceKey _uniformWarningBackground;
        private static ComponentResourceKey _uniformWarningBorderBrush;
        private static ComponentResourceKey _uniformWarningForeground;
        /// <summary>
        /// Window background, border and inactive-border caches.
        /// </summary>
        private static ComponentResourceKey _uniformWindowBackground;
        private static ComponentResourceKey _uniformWindowBorderBrush;
        private static ComponentResourceKey _uniformWindowInactiveBorderBrush;
        /// <summary>
        /// Drag-target and drop-target caches. All four of their properties report the
        /// "ValidDragTarget" category, including the two whose names say Drop.
        /// </summary>
        private static ComponentResourceKey _validDragTargetBackground;
        private static ComponentResourceKey _validDragTargetBorder;
        private static ComponentResourceKey _validDropTargetBackground;
        private static ComponentResourceKey _validDropTargetBorder;

/// <summary>
/// On the first read, _editorBackground is null, so the right side of ?? runs. It builds a key with
/// the ResourceId "EditorBackground" and stores it, and the assignment expression yields that same
/// object. A second read finds the field set and returns it without allocating. The Category
/// attribute, "Generic Editor", is metadata read through reflection and plays no part in lookup.
/// Every property below has this same shape.
/// </summary>
[global::System.ComponentModel.Category("Generic Editor")]
public static ResourceKey EditorBackground => _editorBackground ?? (_editorBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "EditorBackground"));

/// <summary>
/// The getter returns ResourceKey. That result can be passed wherever WPF lookup takes a key, such
/// as FindResource, TryFindResource or SetResourceReference, without a cast.
/// </summary>
[global::System.ComponentModel.Category("Focus")]
public static ResourceKey FocusBackground => _focusBackground ?? (_focusBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "FocusBackground"));

/// <summary>
/// A ComponentResourceKey is equal to another with the same TypeInTargetAssembly and ResourceId. So
/// an entry defined in XAML with the type AssetResourceKeys and the id "NotchDiagramArrowBrush"
/// matches this key even though it is a different object.
/// </summary>
[global::System.ComponentModel.Category("Automatic Cleanup")]
public static ResourceKey NotchDiagramArrowBrush => _notchDiagramArrowBrush ?? (_notchDiagramArrowBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "NotchDiagramArrowBrush"));

/// <summary>
/// Renaming this property leaves lookup untouched as long as the string "NotchDiagramNotchBrush"
/// stays the same. Changing the string instead detaches the key from any entry still defined under
/// the old id.
/// </summary>
[global::System.ComponentModel.Category("Automatic Cleanup")]
public static ResourceKey NotchDiagramNotchBrush => _notchDiagramNotchBrush ?? (_notchDiagramNotchBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "NotchDiagramNotchBrush"));

/// <summary>
/// There is no setter, so callers can't replace the cached key. The only write to
/// _notchDiagramPerimeterBrush is the assignment inside this getter.
/// </summary>
[global::System.ComponentModel.Category("Automatic Cleanup")]
public static ResourceKey NotchDiagramPerimeterBrush => _notchDiagramPerimeterBrush ?? (_notchDiagramPerimeterBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "NotchDiagramPerimeterBrush"));

/// <summary>
/// Pattern-editor keys start here. Each id string equals its property name, so the name seen in C#
/// is also the id a resource entry must use.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorBreakHandleFillBrush => _patternEditorBreakHandleFillBrush ?? (_patternEditorBreakHandleFillBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorBreakHandleFillBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorBreakHandleStrokeBrush => _patternEditorBreakHandleStrokeBrush ?? (_patternEditorBreakHandleStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorBreakHandleStrokeBrush"));

/// <summary>
/// Reading the property only creates the key. If no dictionary holds an entry for
/// "PatternEditorDisplayLineStrokeBrush", FindResource throws, TryFindResource returns null, and a
/// dynamic reference leaves the target property at its default.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorDisplayLineStrokeBrush => _patternEditorDisplayLineStrokeBrush ?? (_patternEditorDisplayLineStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorDisplayLineStrokeBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorEndHandleFillBrush => _patternEditorEndHandleFillBrush ?? (_patternEditorEndHandleFillBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorEndHandleFillBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorEndHandleStrokeBrush => _patternEditorEndHandleStrokeBrush ?? (_patternEditorEndHandleStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorEndHandleStrokeBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorFiducialBrush => _patternEditorFiducialBrush ?? (_patternEditorFiducialBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorFiducialBrush"));

/// <summary>
/// The key carries no value type. Whatever is stored under "PatternEditorGridLabelAlternateColor"
/// is returned, and a consumer that assigns it to a property needs the stored value to be of that
/// property's type.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorGridLabelAlternateColor => _patternEditorGridLabelAlternateColor ?? (_patternEditorGridLabelAlternateColor = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorGridLabelAlternateColor"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorGridLabelColor => _patternEditorGridLabelColor ?? (_patternEditorGridLabelColor = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorGridLabelColor"));

/// <summary>
/// The grid line and grid origin keys differ only in their id strings. They are independent
/// entries, and defining one in a dictionary doesn't supply the other.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorGridLineColor => _patternEditorGridLineColor ?? (_patternEditorGridLineColor = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorGridLineColor"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorGridOriginColor => _patternEditorGridOriginColor ?? (_patternEditorGridOriginColor = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorGridOriginColor"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorGuideLineStrokeBrush => _patternEditorGuideLineStrokeBrush ?? (_patternEditorGuideLineStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorGuideLineStrokeBrush"));

/// <summary>
/// "PatternEditorMasterFiducialBrush" and "PatternEditorFiducialBrush" are separate ids. The
/// project-brush group has fiducial keys with different ids of its own, so a theme has to define
/// each one that is read.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorMasterFiducialBrush => _patternEditorMasterFiducialBrush ?? (_patternEditorMasterFiducialBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorMasterFiducialBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorMeasureLineStrokeBrush => _patternEditorMeasureLineStrokeBrush ?? (_patternEditorMeasureLineStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorMeasureLineStrokeBrush"));

/// <summary>
/// The measure-text key is read the same lazy way as the stroke keys. Nothing ties it to the
/// measure-line key above, so the two can hold unrelated values.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorMeasureTextForeground => _patternEditorMeasureTextForeground ?? (_patternEditorMeasureTextForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorMeasureTextForeground"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorOriginCenterBrush => _patternEditorOriginCenterBrush ?? (_patternEditorOriginCenterBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorOriginCenterBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorOriginLineStrokeBrush => _patternEditorOriginLineStrokeBrush ?? (_patternEditorOriginLineStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorOriginLineStrokeBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorOriginStrokeBrush => _patternEditorOriginStrokeBrush ?? (_patternEditorOriginStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorOriginStrokeBrush"));

/// <summary>
/// The point, start and end handles each have a fill key and a stroke key. An entry is found only
/// when its id matches exactly, including case, because ResourceId comparison uses string equality.
/// </summary>
[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorPointHandleFillBrush => _patternEditorPointHandleFillBrush ?? (_patternEditorPointHandleFillBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorPointHandleFillBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorPointHandleStrokeBrush => _patternEditorPointHandleStrokeBrush ?? (_patternEditorPointHandleStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorPointHandleStrokeBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorStartHandleFillBrush => _patternEditorStartHandleFillBrush ?? (_patternEditorStartHandleFillBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorStartHandleFillBrush"));

[global::System.ComponentModel.Category("PatternEditor")]
public static ResourceKey PatternEditorStartHandleStrokeBrush => _patternEditorStartHandleStrokeBrush ?? (_patternEditorStartHandleStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PatternEditorStartHandleStrokeBrush"));

/// <summary>
/// Preview-image keys under "PreviewImage", with the ids "PreviewImageBackground" and
/// "PreviewImageBorderBrush".
/// </summary>
[global::System.ComponentModel.Category("PreviewImage")]
public static ResourceKey PreviewImageBackground => _previewImageBackground ?? (_previewImageBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "PreviewImageBackground"));

[global::System.ComponentModel.Category("PreviewImage")]
public static ResourceKey PreviewImageBorderBrush => _previewImageBorderBrush ?? (_previewImageBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "PreviewImageBorderBrush"));

/// <summary>
/// Project-brush keys begin here and share the "ProjectBrush" category through the plotting-visual
/// recut key. All their ids start with "ProjectBrush".
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushBackground => _projectBrushBackground ?? (_projectBrushBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushBackground"));

/// <summary>
/// "ProjectBrushDisabled" is a single key with no Background or Foreground suffix. Every reader of
/// this property receives whatever one value the theme stores under it.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushDisabled => _projectBrushDisabled ?? (_projectBrushDisabled = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushDisabled"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushBoxPerimeter => _projectBrushBoxPerimeter ?? (_projectBrushBoxPerimeter = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushBoxPerimeter"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushCentermark => _projectBrushCentermark ?? (_projectBrushCentermark = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushCentermark"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushFiducial => _projectBrushFiducial ?? (_projectBrushFiducial = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushFiducial"));

/// <summary>
/// Box perimeter and hide perimeter are two ids. Reading one never creates or caches the other,
/// because each getter touches only its own field.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushHidePerimeter => _projectBrushHidePerimeter ?? (_projectBrushHidePerimeter = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushHidePerimeter"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushMasterFiducial => _projectBrushMasterFiducial ?? (_projectBrushMasterFiducial = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushMasterFiducial"));

/// <summary>
/// The material flaw and stripe keys follow the same pattern. The first access to each key
/// allocates once, and the object stays the same afterwards, because nothing in this class sets the
/// field back to null.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushMaterialFlawStroke => _projectBrushMaterialFlawStroke ?? (_projectBrushMaterialFlawStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushMaterialFlawStroke"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushMaterialStripeLine => _projectBrushMaterialStripeLine ?? (_projectBrushMaterialStripeLine = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushMaterialStripeLine"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushNestAreaLine => _projectBrushNestAreaLine ?? (_projectBrushNestAreaLine = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushNestAreaLine"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushNestBiteLine => _projectBrushNestBiteLine ?? (_projectBrushNestBiteLine = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushNestBiteLine"));

/// <summary>
/// The placement-group fill, foreground and stroke keys are three separate entries. A style that
/// needs all three reads three properties and gets three keys.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlacementGroupFill => _projectBrushPlacementGroupFill ?? (_projectBrushPlacementGroupFill = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlacementGroupFill"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlacementGroupForeground => _projectBrushPlacementGroupForeground ?? (_projectBrushPlacementGroupForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlacementGroupForeground"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlacementGroupStroke => _projectBrushPlacementGroupStroke ?? (_projectBrushPlacementGroupStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlacementGroupStroke"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushSpatialGridLine => _projectBrushSpatialGridLine ?? (_projectBrushSpatialGridLine = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushSpatialGridLine"));

/// <summary>
/// For example, reading ProjectBrushPickupLabelCurrentForeground twice yields the same object both
/// times. Reading ProjectBrushPickupLabelForeground yields a different key with a different id,
/// even though both belong to the pickup-label set.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPickupLabelForeground => _projectBrushPickupLabelForeground ?? (_projectBrushPickupLabelForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPickupLabelForeground"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPickupLabelCurrentForeground => _projectBrushPickupLabelCurrentForeground ?? (_projectBrushPickupLabelCurrentForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPickupLabelCurrentForeground"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPickupLabelPreviousForeground => _projectBrushPickupLabelPreviousForeground ?? (_projectBrushPickupLabelPreviousForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPickupLabelPreviousForeground"));

/// <summary>
/// The plotting-visual keys have one property per state word in the id. The class only supplies the
/// keys; mapping a state to a key is up to whoever reads these properties.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlottingVisualWaiting => _projectBrushPlottingVisualWaiting ?? (_projectBrushPlottingVisualWaiting = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlottingVisualWaiting"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlottingVisualStarted => _projectBrushPlottingVisualStarted ?? (_projectBrushPlottingVisualStarted = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlottingVisualStarted"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlottingVisualFinished => _projectBrushPlottingVisualFinished ?? (_projectBrushPlottingVisualFinished = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlottingVisualFinished"));

/// <summary>
/// The RecutHovered key and the Recut key after it are distinct ids. Reading the hovered one
/// doesn't fall back to the plain recut entry when the hovered entry is missing.
/// </summary>
[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlottingVisualRecutHovered => _projectBrushPlottingVisualRecutHovered ?? (_projectBrushPlottingVisualRecutHovered = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlottingVisualRecutHovered"));

[global::System.ComponentModel.Category("ProjectBrush")]
public static ResourceKey ProjectBrushPlottingVisualRecut => _projectBrushPlottingVisualRecut ?? (_projectBrushPlottingVisualRecut = new ComponentResourceKey(typeof(AssetResourceKeys), "ProjectBrushPlottingVisualRecut"));

/// <summary>
/// Selection-marquee fill and stroke keys, under the category "SelectionMarquee".
/// </summary>
[global::System.ComponentModel.Category("SelectionMarquee")]
public static ResourceKey SelectionMarqueeFill => _selectionMarqueeFill ?? (_selectionMarqueeFill = new ComponentResourceKey(typeof(AssetResourceKeys), "SelectionMarqueeFill"));

[global::System.ComponentModel.Category("SelectionMarquee")]
public static ResourceKey SelectionMarqueeStroke => _selectionMarqueeStroke ?? (_selectionMarqueeStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "SelectionMarqueeStroke"));

/// <summary>
/// Reported under "StatusBar", which is a different category from the "UniformStatusBarButton" one
/// used further down. Categories are only labels and don't nest.
/// </summary>
[global::System.ComponentModel.Category("StatusBar")]
public static ResourceKey StatusBarSeparatorBackground => _statusBarSeparatorBackground ?? (_statusBarSeparatorBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "StatusBarSeparatorBackground"));

/// <summary>
/// The "Common" keys begin here and run through LowPriorityElementBackground. Their names mix
/// states such as Disabled, Normal, LowPriority and Standout, and each is a separate id.
/// </summary>
[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlDisabledBackground => _controlDisabledBackground ?? (_controlDisabledBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlDisabledBackground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlDisabledBorderBrush => _controlDisabledBorderBrush ?? (_controlDisabledBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlDisabledBorderBrush"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlDisabledForeground => _controlDisabledForeground ?? (_controlDisabledForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlDisabledForeground"));

/// <summary>
/// The id "ControlDisabledImageOpacity" is looked up like any brush key. A consumer that assigns
/// the result to an opacity property needs the stored value to be of the type that property takes.
/// </summary>
[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlDisabledImageOpacity => _controlDisabledImageOpacity ?? (_controlDisabledImageOpacity = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlDisabledImageOpacity"));

/// <summary>
/// The disabled and normal accent keys are separate ids. Switching between them comes down to which
/// property the consumer reads.
/// </summary>
[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlDisabledAccentColor => _controlDisabledAccentColor ?? (_controlDisabledAccentColor = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlDisabledAccentColor"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlNormalAccentColor => _controlNormalAccentColor ?? (_controlNormalAccentColor = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlNormalAccentColor"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlLowPriorityForeground => _controlLowPriorityForeground ?? (_controlLowPriorityForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlLowPriorityForeground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlNormalForeground => _controlNormalForeground ?? (_controlNormalForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlNormalForeground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlStandoutForeground => _controlStandoutForeground ?? (_controlStandoutForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlStandoutForeground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey ControlHintTextForeground => _controlHintTextForeground ?? (_controlHintTextForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "ControlHintTextForeground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey BackgroundInformationForeground => _backgroundInformationForeground ?? (_backgroundInformationForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "BackgroundInformationForeground"));

/// <summary>
/// DropShadowOpacity follows the same lazy pattern. Its category is "Common", like the control keys
/// above it.
/// </summary>
[global::System.ComponentModel.Category("Common")]
public static ResourceKey DropShadowOpacity => _dropShadowOpacity ?? (_dropShadowOpacity = new ComponentResourceKey(typeof(AssetResourceKeys), "DropShadowOpacity"));

/// <summary>
/// InvalidForeground is a general key, separate from the text-box invalid-border keys further down,
/// which have ids of their own.
/// </summary>
[global::System.ComponentModel.Category("Common")]
public static ResourceKey InvalidForeground => _invalidForeground ?? (_invalidForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "InvalidForeground"));

[global::System.ComponentModel.Category("Common")]
public static ResourceKey LowPriorityElementBackground => _lowPriorityElementBackground ?? (_lowPriorityElementBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "LowPriorityElementBackground"));

/// <summary>
/// Preferences keys use the "Misc" category. The background ids end in 1 and 2, and the action-bar
/// background is a third, unrelated id.
/// </summary>
[global::System.ComponentModel.Category("Misc")]
public static ResourceKey PreferencesBackground1 => _preferencesBackground1 ?? (_preferencesBackground1 = new ComponentResourceKey(typeof(AssetResourceKeys), "PreferencesBackground1"));

[global::System.ComponentModel.Category("Misc")]
public static ResourceKey PreferencesBackground2 => _preferencesBackground2 ?? (_preferencesBackground2 = new ComponentResourceKey(typeof(AssetResourceKeys), "PreferencesBackground2"));

[global::System.ComponentModel.Category("Misc")]
public static ResourceKey PreferencesActionBarBackground => _preferencesActionBarBackground ?? (_preferencesActionBarBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "PreferencesActionBarBackground"));

/// <summary>
/// "UniformActionBar" keys for the background, border brush, border thickness and margin, all
/// fetched through this same getter shape.
/// </summary>
[global::System.ComponentModel.Category("UniformActionBar")]
public static ResourceKey UniformActionBarBackground => _uniformActionBarBackground ?? (_uniformActionBarBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformActionBarBackground"));

[global::System.ComponentModel.Category("UniformActionBar")]
public static ResourceKey UniformActionBarBorderBrush => _uniformActionBarBorderBrush ?? (_uniformActionBarBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformActionBarBorderBrush"));

[global::System.ComponentModel.Category("UniformActionBar")]
public static ResourceKey UniformActionBarBorderThickness => _uniformActionBarBorderThickness ?? (_uniformActionBarBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformActionBarBorderThickness"));

/// <summary>
/// The margin and thickness keys are plain ResourceKey values too. The key says nothing about sides
/// or sizes; those come only from the stored value.
/// </summary>
[global::System.ComponentModel.Category("UniformActionBar")]
public static ResourceKey UniformActionBarMargin => _uniformActionBarMargin ?? (_uniformActionBarMargin = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformActionBarMargin"));

/// <summary>
/// Arrow-button keys for the normal, hover and press brushes. The properties list hover before
/// normal, which has no effect on lookup.
/// </summary>
[global::System.ComponentModel.Category("UniformArrowButton")]
public static ResourceKey UniformArrowButtonHoverBrush => _uniformArrowButtonHoverBrush ?? (_uniformArrowButtonHoverBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformArrowButtonHoverBrush"));

[global::System.ComponentModel.Category("UniformArrowButton")]
public static ResourceKey UniformArrowButtonNormalBrush => _uniformArrowButtonNormalBrush ?? (_uniformArrowButtonNormalBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformArrowButtonNormalBrush"));

[global::System.ComponentModel.Category("UniformArrowButton")]
public static ResourceKey UniformArrowButtonPressBrush => _uniformArrowButtonPressBrush ?? (_uniformArrowButtonPressBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformArrowButtonPressBrush"));

/// <summary>
/// Border-style background and border brush keys, under the category "UniformBorderStyle".
/// </summary>
[global::System.ComponentModel.Category("UniformBorderStyle")]
public static ResourceKey UniformBorderStyleBackground => _uniformBorderStyleBackground ?? (_uniformBorderStyleBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformBorderStyleBackground"));

[global::System.ComponentModel.Category("UniformBorderStyle")]
public static ResourceKey UniformBorderStyleBorderBrush => _uniformBorderStyleBorderBrush ?? (_uniformBorderStyleBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformBorderStyleBorderBrush"));

/// <summary>
/// Button keys: the hover, normal and pressed states each have their own background id and
/// border-brush id, six entries in total.
/// </summary>
[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonHoverBackground => _uniformButtonHoverBackground ?? (_uniformButtonHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonHoverBackground"));

[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonHoverBorderBrush => _uniformButtonHoverBorderBrush ?? (_uniformButtonHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonNormalBackground => _uniformButtonNormalBackground ?? (_uniformButtonNormalBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonNormalBackground"));

[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonNormalBorderBrush => _uniformButtonNormalBorderBrush ?? (_uniformButtonNormalBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonNormalBorderBrush"));

[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonPressedBackground => _uniformButtonPressedBackground ?? (_uniformButtonPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonPressedBackground"));

[global::System.ComponentModel.Category("UniformButton")]
public static ResourceKey UniformButtonPressedBorderBrush => _uniformButtonPressedBorderBrush ?? (_uniformButtonPressedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformButtonPressedBorderBrush"));

/// <summary>
/// Check-box keys: 15 properties, all under "UniformCheckBox", including the switch entries whose
/// ids start with "UniformCheckBoxSwitch".
/// </summary>
[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxBackground => _uniformCheckBoxBackground ?? (_uniformCheckBoxBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxBackground"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxBorderBrush => _uniformCheckBoxBorderBrush ?? (_uniformCheckBoxBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxBorderBrush"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxCheckedBorderBrush => _uniformCheckBoxCheckedBorderBrush ?? (_uniformCheckBoxCheckedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxCheckedBorderBrush"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxHoverBackground => _uniformCheckBoxHoverBackground ?? (_uniformCheckBoxHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxHoverBackground"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxHoverBorderBrush => _uniformCheckBoxHoverBorderBrush ?? (_uniformCheckBoxHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchBackground => _uniformCheckBoxSwitchBackground ?? (_uniformCheckBoxSwitchBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchBackground"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchBorderBrush => _uniformCheckBoxSwitchBorderBrush ?? (_uniformCheckBoxSwitchBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchBorderBrush"));

/// <summary>
/// The switch border thickness and corner radius keys share a category with the brush keys. The
/// category gives no hint of value type.
/// </summary>
[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchBorderThickness => _uniformCheckBoxSwitchBorderThickness ?? (_uniformCheckBoxSwitchBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchBorderThickness"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchCornerRadius => _uniformCheckBoxSwitchCornerRadius ?? (_uniformCheckBoxSwitchCornerRadius = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchCornerRadius"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchKnobFill => _uniformCheckBoxSwitchKnobFill ?? (_uniformCheckBoxSwitchKnobFill = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchKnobFill"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchKnobStroke => _uniformCheckBoxSwitchKnobStroke ?? (_uniformCheckBoxSwitchKnobStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchKnobStroke"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchKnobStrokeThickness => _uniformCheckBoxSwitchKnobStrokeThickness ?? (_uniformCheckBoxSwitchKnobStrokeThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchKnobStrokeThickness"));

/// <summary>
/// The "On" keys mirror three plain switch keys (background, border brush and border thickness)
/// with On inserted in the id, so the two sets are distinct entries.
/// </summary>
[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchOnBackground => _uniformCheckBoxSwitchOnBackground ?? (_uniformCheckBoxSwitchOnBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchOnBackground"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchOnBorderBrush => _uniformCheckBoxSwitchOnBorderBrush ?? (_uniformCheckBoxSwitchOnBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchOnBorderBrush"));

[global::System.ComponentModel.Category("UniformCheckBox")]
public static ResourceKey UniformCheckBoxSwitchOnBorderThickness => _uniformCheckBoxSwitchOnBorderThickness ?? (_uniformCheckBoxSwitchOnBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformCheckBoxSwitchOnBorderThickness"));

/// <summary>
/// Combo-box keys under "UniformComboBox". The item keys after the hover pair switch to
/// "UniformComboBoxItem", and the popup and press keys switch back.
/// </summary>
[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxBackground => _uniformComboBoxBackground ?? (_uniformComboBoxBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxBackground"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxBorderBrush => _uniformComboBoxBorderBrush ?? (_uniformComboBoxBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxBorderBrush"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxHoverBackground => _uniformComboBoxHoverBackground ?? (_uniformComboBoxHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxHoverBackground"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxHoverBorderBrush => _uniformComboBoxHoverBorderBrush ?? (_uniformComboBoxHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxHoverBorderBrush"));

/// <summary>
/// First of the four "UniformComboBoxItem" keys, which end with the highlight border thickness.
/// </summary>
[global::System.ComponentModel.Category("UniformComboBoxItem")]
public static ResourceKey UniformComboBoxItemBackground => _uniformComboBoxItemBackground ?? (_uniformComboBoxItemBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxItemBackground"));

[global::System.ComponentModel.Category("UniformComboBoxItem")]
public static ResourceKey UniformComboBoxItemHighlightBackground => _uniformComboBoxItemHighlightBackground ?? (_uniformComboBoxItemHighlightBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxItemHighlightBackground"));

[global::System.ComponentModel.Category("UniformComboBoxItem")]
public static ResourceKey UniformComboBoxItemHighlightBorderBrush => _uniformComboBoxItemHighlightBorderBrush ?? (_uniformComboBoxItemHighlightBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxItemHighlightBorderBrush"));

[global::System.ComponentModel.Category("UniformComboBoxItem")]
public static ResourceKey UniformComboBoxItemHighlightBorderThickness => _uniformComboBoxItemHighlightBorderThickness ?? (_uniformComboBoxItemHighlightBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxItemHighlightBorderThickness"));

/// <summary>
/// Back in "UniformComboBox" for the popup background and border brush, followed by the press pair.
/// Keys in one category don't have to be listed together.
/// </summary>
[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxPopupBackground => _uniformComboBoxPopupBackground ?? (_uniformComboBoxPopupBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxPopupBackground"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxPopupBorderBrush => _uniformComboBoxPopupBorderBrush ?? (_uniformComboBoxPopupBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxPopupBorderBrush"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxPressBackground => _uniformComboBoxPressBackground ?? (_uniformComboBoxPressBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxPressBackground"));

[global::System.ComponentModel.Category("UniformComboBox")]
public static ResourceKey UniformComboBoxPressBorderBrush => _uniformComboBoxPressBorderBrush ?? (_uniformComboBoxPressBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformComboBoxPressBorderBrush"));

/// <summary>
/// Context-menu background and border brush keys.
/// </summary>
[global::System.ComponentModel.Category("UniformContextMenu")]
public static ResourceKey UniformContextMenuBackground => _uniformContextMenuBackground ?? (_uniformContextMenuBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformContextMenuBackground"));

[global::System.ComponentModel.Category("UniformContextMenu")]
public static ResourceKey UniformContextMenuBorderBrush => _uniformContextMenuBorderBrush ?? (_uniformContextMenuBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformContextMenuBorderBrush"));

/// <summary>
/// Data-grid keys: 17 properties under "UniformDataGrid". The alternating-row and row backgrounds
/// are separate ids.
/// </summary>
[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridAlternatingRowBackground => _uniformDataGridAlternatingRowBackground ?? (_uniformDataGridAlternatingRowBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridAlternatingRowBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridBackground => _uniformDataGridBackground ?? (_uniformDataGridBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridBorderBrush => _uniformDataGridBorderBrush ?? (_uniformDataGridBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridBorderBrush"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridColumnBackground => _uniformDataGridColumnBackground ?? (_uniformDataGridColumnBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridColumnBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridColumnBorderBrush => _uniformDataGridColumnBorderBrush ?? (_uniformDataGridColumnBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridColumnBorderBrush"));

/// <summary>
/// The column and row margin keys are looked up the same way as brushes, and the stored value
/// decides the margin.
/// </summary>
[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridColumnMargin => _uniformDataGridColumnMargin ?? (_uniformDataGridColumnMargin = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridColumnMargin"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridHorizontalGridLinesBrush => _uniformDataGridHorizontalGridLinesBrush ?? (_uniformDataGridHorizontalGridLinesBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridHorizontalGridLinesBrush"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridHyperlinkForeground => _uniformDataGridHyperlinkForeground ?? (_uniformDataGridHyperlinkForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridHyperlinkForeground"));

/// <summary>
/// The row background, border, hover and selected keys are separate entries.
/// UniformDataGridRowBorder uses the id "UniformDataGridRowBorder" exactly as written, without
/// BorderBrush.
/// </summary>
[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowBackground => _uniformDataGridRowBackground ?? (_uniformDataGridRowBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowBorder => _uniformDataGridRowBorder ?? (_uniformDataGridRowBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowBorder"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowMargin => _uniformDataGridRowMargin ?? (_uniformDataGridRowMargin = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowMargin"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowHoverBackground => _uniformDataGridRowHoverBackground ?? (_uniformDataGridRowHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowHoverBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowHoverBorder => _uniformDataGridRowHoverBorder ?? (_uniformDataGridRowHoverBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowHoverBorder"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowSelectedBackground => _uniformDataGridRowSelectedBackground ?? (_uniformDataGridRowSelectedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowSelectedBackground"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowSelectedBorder => _uniformDataGridRowSelectedBorder ?? (_uniformDataGridRowSelectedBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowSelectedBorder"));

/// <summary>
/// UniformDataGridRowSelectionColor is a separate id from UniformDataGridRowSelectedBackground, so
/// a theme that defines only one leaves the other without an entry.
/// </summary>
[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridRowSelectionColor => _uniformDataGridRowSelectionColor ?? (_uniformDataGridRowSelectionColor = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridRowSelectionColor"));

[global::System.ComponentModel.Category("UniformDataGrid")]
public static ResourceKey UniformDataGridVerticalGridLinesBrush => _uniformDataGridVerticalGridLinesBrush ?? (_uniformDataGridVerticalGridLinesBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDataGridVerticalGridLinesBrush"));

/// <summary>
/// Drag-indicator background and foreground keys, under the category "UniformDragIndicator".
/// </summary>
[global::System.ComponentModel.Category("UniformDragIndicator")]
public static ResourceKey UniformDragIndicatorBackground => _uniformDragIndicatorBackground ?? (_uniformDragIndicatorBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDragIndicatorBackground"));

[global::System.ComponentModel.Category("UniformDragIndicator")]
public static ResourceKey UniformDragIndicatorForeground => _uniformDragIndicatorForeground ?? (_uniformDragIndicatorForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformDragIndicatorForeground"));

/// <summary>
/// Expander arrow keys for the hover and normal states.
/// </summary>
[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderArrowHoverBrush => _uniformExpanderArrowHoverBrush ?? (_uniformExpanderArrowHoverBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderArrowHoverBrush"));

[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderArrowNormalBrush => _uniformExpanderArrowNormalBrush ?? (_uniformExpanderArrowNormalBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderArrowNormalBrush"));

/// <summary>
/// Unlike most properties, this one's id is not its name. UniformExpanderHeaderBackground builds
/// the key "UniformExpanderBackground", so a resource entry must use that string.
/// </summary>
[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderHeaderBackground => _uniformExpanderHeaderBackground ?? (_uniformExpanderHeaderBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderBackground"));

/// <summary>
/// The same applies here: UniformExpanderHeaderBorderBrush builds "UniformExpanderBorderBrush". The
/// header thickness key below does keep Header in its id.
/// </summary>
[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderHeaderBorderBrush => _uniformExpanderHeaderBorderBrush ?? (_uniformExpanderHeaderBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderBorderBrush"));

[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderHeaderBorderThickness => _uniformExpanderHeaderBorderThickness ?? (_uniformExpanderHeaderBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderHeaderBorderThickness"));

[global::System.ComponentModel.Category("UniformExpander")]
public static ResourceKey UniformExpanderHoverBorderBrush => _uniformExpanderHoverBorderBrush ?? (_uniformExpanderHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformExpanderHoverBorderBrush"));

/// <summary>
/// Grid-splitter keys for the background, border and hover border.
/// </summary>
[global::System.ComponentModel.Category("UniformGridSplitter")]
public static ResourceKey UniformGridSplitterBackground => _uniformGridSplitterBackground ?? (_uniformGridSplitterBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformGridSplitterBackground"));

[global::System.ComponentModel.Category("UniformGridSplitter")]
public static ResourceKey UniformGridSplitterBorderBrush => _uniformGridSplitterBorderBrush ?? (_uniformGridSplitterBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformGridSplitterBorderBrush"));

[global::System.ComponentModel.Category("UniformGridSplitter")]
public static ResourceKey UniformGridSplitterHoverBorderBrush => _uniformGridSplitterHoverBorderBrush ?? (_uniformGridSplitterHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformGridSplitterHoverBorderBrush"));

/// <summary>
/// UniformHeadingBackground uses "UniformHeading". The three bar keys after it use
/// "UniformHeadingBar", and UniformHeadingBorderBrush returns to "UniformHeading".
/// </summary>
[global::System.ComponentModel.Category("UniformHeading")]
public static ResourceKey UniformHeadingBackground => _uniformHeadingBackground ?? (_uniformHeadingBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHeadingBackground"));

[global::System.ComponentModel.Category("UniformHeadingBar")]
public static ResourceKey UniformHeadingBarBackground => _uniformHeadingBarBackground ?? (_uniformHeadingBarBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHeadingBarBackground"));

[global::System.ComponentModel.Category("UniformHeadingBar")]
public static ResourceKey UniformHeadingBarBorderBrush => _uniformHeadingBarBorderBrush ?? (_uniformHeadingBarBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHeadingBarBorderBrush"));

[global::System.ComponentModel.Category("UniformHeadingBar")]
public static ResourceKey UniformHeadingBarBorderThickness => _uniformHeadingBarBorderThickness ?? (_uniformHeadingBarBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHeadingBarBorderThickness"));

[global::System.ComponentModel.Category("UniformHeading")]
public static ResourceKey UniformHeadingBorderBrush => _uniformHeadingBorderBrush ?? (_uniformHeadingBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHeadingBorderBrush"));

/// <summary>
/// The id here is "UniformHorizontalSeparatorLine1Stroke", which is longer than the property name.
/// Only that string matters for lookup.
/// </summary>
[global::System.ComponentModel.Category("UniformHorizontalSeparator")]
public static ResourceKey UniformHorizontalSeparatorStroke => _uniformHorizontalSeparatorStroke ?? (_uniformHorizontalSeparatorStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformHorizontalSeparatorLine1Stroke"));

/// <summary>
/// List-box keys, including a drag-enter background with an id of its own.
/// </summary>
[global::System.ComponentModel.Category("UniformListBox")]
public static ResourceKey UniformListBoxBackground => _uniformListBoxBackground ?? (_uniformListBoxBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxBackground"));

[global::System.ComponentModel.Category("UniformListBox")]
public static ResourceKey UniformListBoxBorderBrush => _uniformListBoxBorderBrush ?? (_uniformListBoxBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxBorderBrush"));

[global::System.ComponentModel.Category("UniformListBox")]
public static ResourceKey UniformListBoxDragEnterBackground => _uniformListBoxDragEnterBackground ?? (_uniformListBoxDragEnterBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxDragEnterBackground"));

/// <summary>
/// List-box item keys: eight under "UniformListBoxItem", with a background and border brush for
/// each of the normal, hover, selected and selected-inactive states.
/// </summary>
[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemBackground => _uniformListBoxItemBackground ?? (_uniformListBoxItemBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemBackground"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemBorderBrush => _uniformListBoxItemBorderBrush ?? (_uniformListBoxItemBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemBorderBrush"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemHoverBackground => _uniformListBoxItemHoverBackground ?? (_uniformListBoxItemHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemHoverBackground"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemHoverBorderBrush => _uniformListBoxItemHoverBorderBrush ?? (_uniformListBoxItemHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemSelectedBackground => _uniformListBoxItemSelectedBackground ?? (_uniformListBoxItemSelectedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemSelectedBackground"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemSelectedBorderBrush => _uniformListBoxItemSelectedBorderBrush ?? (_uniformListBoxItemSelectedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemSelectedBorderBrush"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemSelectedInactiveBackground => _uniformListBoxItemSelectedInactiveBackground ?? (_uniformListBoxItemSelectedInactiveBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemSelectedInactiveBackground"));

[global::System.ComponentModel.Category("UniformListBoxItem")]
public static ResourceKey UniformListBoxItemSelectedInactiveBorderBrush => _uniformListBoxItemSelectedInactiveBorderBrush ?? (_uniformListBoxItemSelectedInactiveBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformListBoxItemSelectedInactiveBorderBrush"));

/// <summary>
/// Menu-item highlight and separator brush keys.
/// </summary>
[global::System.ComponentModel.Category("UniformMenuItem")]
public static ResourceKey UniformMenuItemHighlightBrush => _uniformMenuItemHighlightBrush ?? (_uniformMenuItemHighlightBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformMenuItemHighlightBrush"));

[global::System.ComponentModel.Category("UniformMenuItem")]
public static ResourceKey UniformMenuItemSeparatorBrush => _uniformMenuItemSeparatorBrush ?? (_uniformMenuItemSeparatorBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformMenuItemSeparatorBrush"));

/// <summary>
/// Panel background, border brush and border thickness keys.
/// </summary>
[global::System.ComponentModel.Category("UniformPanel")]
public static ResourceKey UniformPanelBackground => _uniformPanelBackground ?? (_uniformPanelBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPanelBackground"));

[global::System.ComponentModel.Category("UniformPanel")]
public static ResourceKey UniformPanelBorderBrush => _uniformPanelBorderBrush ?? (_uniformPanelBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPanelBorderBrush"));

[global::System.ComponentModel.Category("UniformPanel")]
public static ResourceKey UniformPanelBorderThickness => _uniformPanelBorderThickness ?? (_uniformPanelBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPanelBorderThickness"));

/// <summary>
/// Popup-button keys: border, hover and press for the plain form, then the same three with Embedded
/// in the id.
/// </summary>
[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonBorderBrush => _uniformPopupButtonBorderBrush ?? (_uniformPopupButtonBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonBorderBrush"));

[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonHoverBrush => _uniformPopupButtonHoverBrush ?? (_uniformPopupButtonHoverBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonHoverBrush"));

[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonPressBrush => _uniformPopupButtonPressBrush ?? (_uniformPopupButtonPressBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonPressBrush"));

[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonEmbeddedBorderBrush => _uniformPopupButtonEmbeddedBorderBrush ?? (_uniformPopupButtonEmbeddedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonEmbeddedBorderBrush"));

[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonEmbeddedHoverBrush => _uniformPopupButtonEmbeddedHoverBrush ?? (_uniformPopupButtonEmbeddedHoverBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonEmbeddedHoverBrush"));

[global::System.ComponentModel.Category("UniformPopupButton")]
public static ResourceKey UniformPopupButtonEmbeddedPressBrush => _uniformPopupButtonEmbeddedPressBrush ?? (_uniformPopupButtonEmbeddedPressBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformPopupButtonEmbeddedPressBrush"));

/// <summary>
/// Progress-bar keys, five under "UniformProgressBar".
/// </summary>
[global::System.ComponentModel.Category("UniformProgressBar")]
public static ResourceKey UniformProgressBarAnimationBackground => _uniformProgressBarAnimationBackground ?? (_uniformProgressBarAnimationBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformProgressBarAnimationBackground"));

[global::System.ComponentModel.Category("UniformProgressBar")]
public static ResourceKey UniformProgressBarBackground => _uniformProgressBarBackground ?? (_uniformProgressBarBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformProgressBarBackground"));

[global::System.ComponentModel.Category("UniformProgressBar")]
public static ResourceKey UniformProgressBarBorderBrush => _uniformProgressBarBorderBrush ?? (_uniformProgressBarBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformProgressBarBorderBrush"));

[global::System.ComponentModel.Category("UniformProgressBar")]
public static ResourceKey UniformProgressBarForeground => _uniformProgressBarForeground ?? (_uniformProgressBarForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformProgressBarForeground"));

[global::System.ComponentModel.Category("UniformProgressBar")]
public static ResourceKey UniformProgressBarIndicatorAnimatedFill => _uniformProgressBarIndicatorAnimatedFill ?? (_uniformProgressBarIndicatorAnimatedFill = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformProgressBarIndicatorAnimatedFill"));

/// <summary>
/// Radio-button background, border and hover border keys.
/// </summary>
[global::System.ComponentModel.Category("UniformRadioButton")]
public static ResourceKey UniformRadioButtonBackground => _uniformRadioButtonBackground ?? (_uniformRadioButtonBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRadioButtonBackground"));

[global::System.ComponentModel.Category("UniformRadioButton")]
public static ResourceKey UniformRadioButtonBorderBrush => _uniformRadioButtonBorderBrush ?? (_uniformRadioButtonBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRadioButtonBorderBrush"));

[global::System.ComponentModel.Category("UniformRadioButton")]
public static ResourceKey UniformRadioButtonHoverBorderBrush => _uniformRadioButtonHoverBorderBrush ?? (_uniformRadioButtonHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRadioButtonHoverBorderBrush"));

/// <summary>
/// Ribbon-button keys, seven in all, including a popup-arrow brush.
/// </summary>
[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonBackground => _uniformRibbonButtonBackground ?? (_uniformRibbonButtonBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonBackground"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonBorderBrush => _uniformRibbonButtonBorderBrush ?? (_uniformRibbonButtonBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonBorderBrush"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonHoverBackground => _uniformRibbonButtonHoverBackground ?? (_uniformRibbonButtonHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonHoverBackground"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonHoverBorderBrush => _uniformRibbonButtonHoverBorderBrush ?? (_uniformRibbonButtonHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonPressedBackground => _uniformRibbonButtonPressedBackground ?? (_uniformRibbonButtonPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonPressedBackground"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonPressedBorderBrush => _uniformRibbonButtonPressedBorderBrush ?? (_uniformRibbonButtonPressedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonPressedBorderBrush"));

[global::System.ComponentModel.Category("UniformRibbonButton")]
public static ResourceKey UniformRibbonButtonPopupArrowBrush => _uniformRibbonButtonPopupArrowBrush ?? (_uniformRibbonButtonPopupArrowBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonButtonPopupArrowBrush"));

/// <summary>
/// "UniformRibbonIconButton" keys: one non-standard normal background and two important-state
/// backgrounds.
/// </summary>
[global::System.ComponentModel.Category("UniformRibbonIconButton")]
public static ResourceKey UniformRibbonIconButtonNonStandardNormalBackground => _uniformRibbonIconButtonNonStandardNormalBackground ?? (_uniformRibbonIconButtonNonStandardNormalBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonIconButtonNonStandardNormalBackground"));

[global::System.ComponentModel.Category("UniformRibbonIconButton")]
public static ResourceKey UniformRibbonIconButtonImportantHoverBackground => _uniformRibbonIconButtonImportantHoverBackground ?? (_uniformRibbonIconButtonImportantHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonIconButtonImportantHoverBackground"));

[global::System.ComponentModel.Category("UniformRibbonIconButton")]
public static ResourceKey UniformRibbonIconButtonImportantPressedBackground => _uniformRibbonIconButtonImportantPressedBackground ?? (_uniformRibbonIconButtonImportantPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonIconButtonImportantPressedBackground"));

/// <summary>
/// Ribbon toggle-button keys: a background and border brush for each of the checked, hover and
/// pressed states.
/// </summary>
[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonCheckedBackground => _uniformRibbonToggleButtonCheckedBackground ?? (_uniformRibbonToggleButtonCheckedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonCheckedBackground"));

[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonCheckedBorderBrush => _uniformRibbonToggleButtonCheckedBorderBrush ?? (_uniformRibbonToggleButtonCheckedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonCheckedBorderBrush"));

[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonHoverBackground => _uniformRibbonToggleButtonHoverBackground ?? (_uniformRibbonToggleButtonHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonHoverBackground"));

[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonHoverBorderBrush => _uniformRibbonToggleButtonHoverBorderBrush ?? (_uniformRibbonToggleButtonHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonPressedBackground => _uniformRibbonToggleButtonPressedBackground ?? (_uniformRibbonToggleButtonPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonPressedBackground"));

[global::System.ComponentModel.Category("UniformRibbonToggleButton")]
public static ResourceKey UniformRibbonToggleButtonPressedBorderBrush => _uniformRibbonToggleButtonPressedBorderBrush ?? (_uniformRibbonToggleButtonPressedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRibbonToggleButtonPressedBorderBrush"));

/// <summary>
/// Ruler keys for the background, border, mark stroke and target fill.
/// </summary>
[global::System.ComponentModel.Category("UniformRuler")]
public static ResourceKey UniformRulerBackground => _uniformRulerBackground ?? (_uniformRulerBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRulerBackground"));

[global::System.ComponentModel.Category("UniformRuler")]
public static ResourceKey UniformRulerBorderBrush => _uniformRulerBorderBrush ?? (_uniformRulerBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRulerBorderBrush"));

[global::System.ComponentModel.Category("UniformRuler")]
public static ResourceKey UniformRulerMarkStrokeBrush => _uniformRulerMarkStrokeBrush ?? (_uniformRulerMarkStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRulerMarkStrokeBrush"));

[global::System.ComponentModel.Category("UniformRuler")]
public static ResourceKey UniformRulerTargetFillBrush => _uniformRulerTargetFillBrush ?? (_uniformRulerTargetFillBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformRulerTargetFillBrush"));

/// <summary>
/// Scroll-bar keys, six under "UniformScrollBar".
/// </summary>
[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarArrowBackground => _uniformScrollBarArrowBackground ?? (_uniformScrollBarArrowBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarArrowBackground"));

[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarArrowDragBackground => _uniformScrollBarArrowDragBackground ?? (_uniformScrollBarArrowDragBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarArrowDragBackground"));

[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarArrowHoverBackground => _uniformScrollBarArrowHoverBackground ?? (_uniformScrollBarArrowHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarArrowHoverBackground"));

[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarBackground => _uniformScrollBarBackground ?? (_uniformScrollBarBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarBackground"));

[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarDragBackground => _uniformScrollBarDragBackground ?? (_uniformScrollBarDragBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarDragBackground"));

[global::System.ComponentModel.Category("UniformScrollBar")]
public static ResourceKey UniformScrollBarHoverBackground => _uniformScrollBarHoverBackground ?? (_uniformScrollBarHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformScrollBarHoverBackground"));

/// <summary>
/// Slider keys, 11 under "UniformSlider". The thumb keys come in plain, dragging and hover forms.
/// </summary>
[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderSelectionRangeBackground => _uniformSliderSelectionRangeBackground ?? (_uniformSliderSelectionRangeBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderSelectionRangeBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderSelectionRangeBorder => _uniformSliderSelectionRangeBorder ?? (_uniformSliderSelectionRangeBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderSelectionRangeBorder"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbBackground => _uniformSliderThumbBackground ?? (_uniformSliderThumbBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbBorder => _uniformSliderThumbBorder ?? (_uniformSliderThumbBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbBorder"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbDraggingBackground => _uniformSliderThumbDraggingBackground ?? (_uniformSliderThumbDraggingBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbDraggingBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbDraggingBorder => _uniformSliderThumbDraggingBorder ?? (_uniformSliderThumbDraggingBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbDraggingBorder"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbHoverBackground => _uniformSliderThumbHoverBackground ?? (_uniformSliderThumbHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbHoverBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderThumbHoverBorder => _uniformSliderThumbHoverBorder ?? (_uniformSliderThumbHoverBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderThumbHoverBorder"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderTickBackground => _uniformSliderTickBackground ?? (_uniformSliderTickBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderTickBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderTrackBackground => _uniformSliderTrackBackground ?? (_uniformSliderTrackBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderTrackBackground"));

[global::System.ComponentModel.Category("UniformSlider")]
public static ResourceKey UniformSliderTrackBorder => _uniformSliderTrackBorder ?? (_uniformSliderTrackBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSliderTrackBorder"));

/// <summary>
/// Splash-banner keys for the backdrop background, background, border brush and border thickness.
/// </summary>
[global::System.ComponentModel.Category("UniformSplashBanner")]
public static ResourceKey UniformSplashBannerBackdropBackground => _uniformSplashBannerBackdropBackground ?? (_uniformSplashBannerBackdropBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSplashBannerBackdropBackground"));

[global::System.ComponentModel.Category("UniformSplashBanner")]
public static ResourceKey UniformSplashBannerBackground => _uniformSplashBannerBackground ?? (_uniformSplashBannerBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSplashBannerBackground"));

[global::System.ComponentModel.Category("UniformSplashBanner")]
public static ResourceKey UniformSplashBannerBorderBrush => _uniformSplashBannerBorderBrush ?? (_uniformSplashBannerBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSplashBannerBorderBrush"));

[global::System.ComponentModel.Category("UniformSplashBanner")]
public static ResourceKey UniformSplashBannerBorderThickness => _uniformSplashBannerBorderThickness ?? (_uniformSplashBannerBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformSplashBannerBorderThickness"));

/// <summary>
/// Status-bar-button keys, seven in all, every one under "UniformStatusBarButton".
/// </summary>
[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonBackground => _uniformStatusBarButtonBackground ?? (_uniformStatusBarButtonBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonBackground"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonBorderBrush => _uniformStatusBarButtonBorderBrush ?? (_uniformStatusBarButtonBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonBorderBrush"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonBorderThickness => _uniformStatusBarButtonBorderThickness ?? (_uniformStatusBarButtonBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonBorderThickness"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonHoverBackground => _uniformStatusBarButtonHoverBackground ?? (_uniformStatusBarButtonHoverBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonHoverBackground"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonHoverBorderBrush => _uniformStatusBarButtonHoverBorderBrush ?? (_uniformStatusBarButtonHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonPressedBackground => _uniformStatusBarButtonPressedBackground ?? (_uniformStatusBarButtonPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonPressedBackground"));

[global::System.ComponentModel.Category("UniformStatusBarButton")]
public static ResourceKey UniformStatusBarButtonPressedBorderBrush => _uniformStatusBarButtonPressedBorderBrush ?? (_uniformStatusBarButtonPressedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformStatusBarButtonPressedBorderBrush"));

/// <summary>
/// Tab-control background, border brush and border thickness keys.
/// </summary>
[global::System.ComponentModel.Category("UniformTabControl")]
public static ResourceKey UniformTabControlBackground => _uniformTabControlBackground ?? (_uniformTabControlBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabControlBackground"));

[global::System.ComponentModel.Category("UniformTabControl")]
public static ResourceKey UniformTabControlBorderBrush => _uniformTabControlBorderBrush ?? (_uniformTabControlBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabControlBorderBrush"));

[global::System.ComponentModel.Category("UniformTabControl")]
public static ResourceKey UniformTabControlBorderThickness => _uniformTabControlBorderThickness ?? (_uniformTabControlBorderThickness = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabControlBorderThickness"));

/// <summary>
/// Tab-item keys, five in all, including a selected background and a selected border brush.
/// </summary>
[global::System.ComponentModel.Category("UniformTabItem")]
public static ResourceKey UniformTabItemBackground => _uniformTabItemBackground ?? (_uniformTabItemBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabItemBackground"));

[global::System.ComponentModel.Category("UniformTabItem")]
public static ResourceKey UniformTabItemBorderBrush => _uniformTabItemBorderBrush ?? (_uniformTabItemBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabItemBorderBrush"));

[global::System.ComponentModel.Category("UniformTabItem")]
public static ResourceKey UniformTabItemHoverBorderBrush => _uniformTabItemHoverBorderBrush ?? (_uniformTabItemHoverBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabItemHoverBorderBrush"));

[global::System.ComponentModel.Category("UniformTabItem")]
public static ResourceKey UniformTabItemSelectedBackground => _uniformTabItemSelectedBackground ?? (_uniformTabItemSelectedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabItemSelectedBackground"));

[global::System.ComponentModel.Category("UniformTabItem")]
public static ResourceKey UniformTabItemSelectedBorderBrush => _uniformTabItemSelectedBorderBrush ?? (_uniformTabItemSelectedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTabItemSelectedBorderBrush"));

/// <summary>
/// Text-box keys, nine under "UniformTextBox", including readonly and range variants.
/// </summary>
[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxBackground => _uniformTextBoxBackground ?? (_uniformTextBoxBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxBackground"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxBorderBrush => _uniformTextBoxBorderBrush ?? (_uniformTextBoxBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxBorderBrush"));

/// <summary>
/// The focused and unfocused invalid-text border keys are two ids. Choosing between them is left to
/// the consumer.
/// </summary>
[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxFocusBorderInvalidTextBrush => _uniformTextBoxFocusBorderInvalidTextBrush ?? (_uniformTextBoxFocusBorderInvalidTextBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxFocusBorderInvalidTextBrush"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxRangeBackground => _uniformTextBoxRangeBackground ?? (_uniformTextBoxRangeBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxRangeBackground"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxRangeMaskBackground => _uniformTextBoxRangeMaskBackground ?? (_uniformTextBoxRangeMaskBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxRangeMaskBackground"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxReadonlyBackground => _uniformTextBoxReadonlyBackground ?? (_uniformTextBoxReadonlyBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxReadonlyBackground"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxReadonlyBorderBrush => _uniformTextBoxReadonlyBorderBrush ?? (_uniformTextBoxReadonlyBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxReadonlyBorderBrush"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxRelativeCenterRangeBackground => _uniformTextBoxRelativeCenterRangeBackground ?? (_uniformTextBoxRelativeCenterRangeBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxRelativeCenterRangeBackground"));

[global::System.ComponentModel.Category("UniformTextBox")]
public static ResourceKey UniformTextBoxUnfocusedBorderInvalidTextBrush => _uniformTextBoxUnfocusedBorderInvalidTextBrush ?? (_uniformTextBoxUnfocusedBorderInvalidTextBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformTextBoxUnfocusedBorderInvalidTextBrush"));

/// <summary>
/// The id is "UniformVerticalSeparatorLine1Stroke", following the same pattern as the horizontal
/// separator key.
/// </summary>
[global::System.ComponentModel.Category("UniformVerticalSeparator")]
public static ResourceKey UniformVerticalSeparatorStroke => _uniformVerticalSeparatorStroke ?? (_uniformVerticalSeparatorStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformVerticalSeparatorLine1Stroke"));

/// <summary>
/// Warning background, border brush and foreground keys.
/// </summary>
[global::System.ComponentModel.Category("UniformWarning")]
public static ResourceKey UniformWarningBackground => _uniformWarningBackground ?? (_uniformWarningBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWarningBackground"));

[global::System.ComponentModel.Category("UniformWarning")]
public static ResourceKey UniformWarningBorderBrush => _uniformWarningBorderBrush ?? (_uniformWarningBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWarningBorderBrush"));

[global::System.ComponentModel.Category("UniformWarning")]
public static ResourceKey UniformWarningForeground => _uniformWarningForeground ?? (_uniformWarningForeground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWarningForeground"));

/// <summary>
/// Window background, border brush and inactive border brush keys.
/// </summary>
[global::System.ComponentModel.Category("UniformWindow")]
public static ResourceKey UniformWindowBackground => _uniformWindowBackground ?? (_uniformWindowBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWindowBackground"));

[global::System.ComponentModel.Category("UniformWindow")]
public static ResourceKey UniformWindowBorderBrush => _uniformWindowBorderBrush ?? (_uniformWindowBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWindowBorderBrush"));

[global::System.ComponentModel.Category("UniformWindow")]
public static ResourceKey UniformWindowInactiveBorderBrush => _uniformWindowInactiveBorderBrush ?? (_uniformWindowInactiveBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "UniformWindowInactiveBorderBrush"));

/// <summary>
/// Drag-target keys. These and the two drop-target keys below all report the "ValidDragTarget"
/// category.
/// </summary>
[global::System.ComponentModel.Category("ValidDragTarget")]
public static ResourceKey ValidDragTargetBackground => _validDragTargetBackground ?? (_validDragTargetBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "ValidDragTargetBackground"));

[global::System.ComponentModel.Category("ValidDragTarget")]
public static ResourceKey ValidDragTargetBorder => _validDragTargetBorder ?? (_validDragTargetBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "ValidDragTargetBorder"));

/// <summary>
/// The drop-target keys share the "ValidDragTarget" category but have ids of their own, starting
/// with "ValidDropTarget".
/// </summary>
[global::System.ComponentModel.Category("ValidDragTarget")]
public static ResourceKey ValidDropTargetBackground => _validDropTargetBackground ?? (_validDropTargetBackground = new ComponentResourceKey(typeof(AssetResourceKeys), "ValidDropTargetBackground"));

/// <summary>
/// Last key in the class. As with every other key, its field is written once on the first read and
/// returned unchanged afterwards.
/// </summary>
[global::System.ComponentModel.Category("ValidDragTarget")]
public static ResourceKey ValidDropTargetBorder => _validDropTargetBorder ?? (_validDropTargetBorder = new ComponentResourceKey(typeof(AssetResourceKeys), "ValidDropTargetBorder"));
    }
}
#pragma warning restore CS1573
