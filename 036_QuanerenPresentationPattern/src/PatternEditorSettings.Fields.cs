/*
 * Holds the stored state of the pattern editor's settings, one private field per option, grouped
 * by region into editor window, tools, workspace, snapping, grid, explorer, selection, snap point
 * detection and miscellaneous options. Every field takes its starting value from a member with the
 * same name plus a Default suffix, so resetting or comparing an option means looking at that
 * matching member. Some tool settings objects are readonly and others can be replaced. The column
 * flags near the end are bindable properties: each setter stores through the Set helper and then
 * raises change for a paired Visibility property, so views bound to either one stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Coordinates;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using static System.Double;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditorSettings : SettingsBase, IEditorSettings
    {
        #region Editor Window

        /// <summary>
        /// Instance field initializers like this one run before any constructor body, the base
        /// constructor included, so constructor code already sees these defaults rather than zeroed
        /// values. Point and Size are WPF structs, so this field holds its own copy, and changing
        /// it never alters the default member.
        /// </summary>
        private Point _windowLocation = WindowLocationDefault;

        private Size _windowSize = WindowSizeDefault;

        /// <summary>
        /// Kept apart from the size and location, so the normal window bounds can be held alongside
        /// a maximized state.
        /// </summary>
        private bool _isWindowMaximized = IsWindowMaximizedDefault;

        #endregion

        #region Tools

        /// <summary>
        /// A ToolReference rather than a settings object, naming which plotting tool is the default
        /// rather than holding that tool's options.
        /// </summary>
        private ToolReference _defaultPlottingToolReference = DefaultPlottingToolReferenceDefault;
        /// <summary>
        /// Readonly: the object assigned here stays the same instance for the whole life of this
        /// settings object, so a change must go through its own members rather than by assigning a
        /// new object. The creation tool settings below follow the same rule.
        /// </summary>
        private readonly SelectorToolSettings _selectorToolSettings = SelectorToolSettingsDefault;

        private readonly PointCreationToolSettings _pointCreationToolSettings = PointCreationToolSettingsDefault;
        private readonly ArcCreationToolSettings _arcCreationToolSettings = ArcCreationToolSettingsDefault;
        private readonly ArcSweepCreationToolSettings _arcSweepCreationToolSettings = ArcSweepCreationToolSettingsDefault;
        private readonly BezierCreationToolSettings _bezierCreationToolSettings = BezierCreationToolSettingsDefault;
        private readonly CircleCreationToolSettings _circleCreationToolSettings = CircleCreationToolSettingsDefault;
        private readonly EllipseCreationToolSettings _ellipseCreationToolSettings = EllipseCreationToolSettingsDefault;
        private readonly LineCreationToolSettings _lineCreationToolSettings = LineCreationToolSettingsDefault;
        private readonly PolyCreationToolSettings _polyCreationToolSettings = PolyCreationToolSettingsDefault;
        private readonly SplineCreationToolSettings _splineCreationToolSettings = SplineCreationToolSettingsDefault;
        private readonly RectangleCreationToolSettings _rectangleCreationToolSettings = RectangleCreationToolSettingsDefault;
        private readonly PolygonCreationToolSettings _polygonCreationToolSettings = PolygonCreationToolSettingsDefault;
        private readonly TriangleCreationToolSettings _triangleCreationToolSettings = TriangleCreationToolSettingsDefault;
        private readonly TextCreationToolSettings _textCreationToolSettings = TextCreationToolSettingsDefault;
        private readonly BarcodeCreationToolSettings _barcodeCreationToolSettings = BarcodeCreationToolSettingsDefault;
        private readonly NotchCreationToolSettings _notchCreationToolSettings = NotchCreationToolSettingsDefault;
        /// <summary>
        /// Same pattern as its neighbours, despite the missing space before the default member.
        /// </summary>
        private readonly EvenlySpacedNotchCreationToolSettings _evenlySpacedNotchCreationToolSettings =EvenlySpacedNotchCreationToolSettingsDefault;
        private readonly AnchorCreationToolSettings _anchorCreationToolSettings = AnchorCreationToolSettingsDefault;
        private readonly OriginToolSettings _originToolSettings = OriginToolSettingsDefault;

        /// <summary>
        /// From here on most tool settings fields are not readonly, so code in this class may
        /// replace the whole object instead of editing it in place; the point-at-distance field is
        /// the exception.
        /// </summary>
        private BreakToolSettings _breakToolSettings = BreakToolSettingsDefault;
        private BreakAtCornersToolSettings _breakAtCornersToolSettings = BreakAtCornersToolSettingsDefault;
        private AddRemovePointsToolSettings _addRemovePointsToolSettings = AddRemovePointsToolSettingsDefault;
        /// <summary>
        /// The field and its default member drop the word Tool that the type name carries, so a
        /// search for PointAtDistanceToolSettingsDefault finds nothing.
        /// </summary>
        private readonly PointAtDistanceToolSettings _pointAtDistanceSettings  = PointAtDistanceSettingsDefault;
        private AlignToolSettings _alignToolSettings = AlignToolSettingsDefault;
        private AlignParallelToolSettings _alignParallelToolSettings = AlignParallelToolSettingsDefault;
        private LengthToolSettings _lengthToolSettings = LengthToolSettingsDefault;
        private ExtendTrimToolSettings _extendTrimToolSettings = ExtendTrimToolSettingsDefault;
        /// <summary>
        /// Fully qualified because this type shares the name ExtendTrimToolSettings with the type
        /// on the line above, which comes in through the using directive for the Editing namespace;
        /// a plain name would bind to that other type.
        /// </summary>
        private Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings _extendTrimLegacyToolSettings = ExtendTrimLegacyToolSettingsDefault;
        /// <summary>
        /// A plain flag stored beside both extend/trim settings objects; nothing in this code links
        /// it to either one.
        /// </summary>
        private bool _useAdvancedExtendTrimTool = UseAdvancedExtendTrimToolDefault;
        private MirrorToolSettings _mirrorToolSettings = MirrorToolSettingsDefault;

        /// <summary>
        /// The type is CombineEntitiesSettings, while the field and default use the name
        /// CombineTool, so search by the field name when tracing this option.
        /// </summary>
        private CombineEntitiesSettings _combineToolSettings = CombineToolSettingsDefault;
        private MergeToolSettings _mergeToolSettings = MergeToolSettingsDefault;
        private MoveToolSettings _moveToolSettings = MoveToolSettingsDefault;
        private RotateToolSettings _rotateToolSettings = RotateToolSettingsDefault;
        private ScaleToolSettings _scaleToolSettings = ScaleToolSettingsDefault;
        private ThinToolSettings _thinToolSettings = ThinToolSettingsDefault;
        private CircleToPointToolSettings _circleToPointToolSettings = CircleToPointToolSettingsDefault;
        private DuplicateArrayToolSettings _duplicateArrayToolSettings = DuplicateArrayToolSettingsDefault;
        private DuplicateDeltaToolSettings _duplicateDeltaToolSettings = DuplicateDeltaToolSettingsDefault;
        private DuplicateOffsetToolSettings _duplicateOffsetToolSettings = DuplicateOffsetToolSettingsDefault;
        private DuplicatePolarArrayToolSettings _duplicatePolarArrayToolSettings = DuplicatePolarArrayToolSettingsDefault;

        private ConvertToSplineToolSettings _convertToSplineToolSettings = ConvertToSplineToolSettingsDefault;
        private ArcFitToolSettings _arcFitToolSettings = ArcFitToolSettingsDefault;
        private ArcOffsetToolSettings _arcOffsetToolSettings = ArcOffsetToolSettingsDefault;
        private ConvertToBezierToolSettings _convertToBezierToolSettings = ConvertToBezierToolSettingsDefault;
        private BezierFitToolSettings _bezierFitToolSettings = BezierFitToolSettingsDefault;
        private ArcFilletToolSettings _arcFilletToolSettings = ArcFilletToolSettingsDefault;
        private BezierFilletToolSettings _bezierFilletToolSettings = BezierFilletToolSettingsDefault;

        private AngleGuideToolSettings _angleGuideToolSettings = AngleGuideToolSettingsDefault;
        private DistanceGuideToolSettings _distanceGuideToolSettings = DistanceGuideToolSettingsDefault;
        private TangentGuideToolSettings _tangentGuideToolSettings = TangentGuideToolSettingsDefault;

        private PlotPriorityToolSettings _plotPriorityToolSettings = PlotPriorityToolSettingsDefault;

        /// <summary>
        /// Lives in the Tools region although it is a display flag, not a tool settings object.
        /// </summary>
        private bool _isShowingGeometryPointSelectionPreview = IsShowingGeometryPointSelectionPreviewDefault;

        #endregion

        #region Workspace

        private double _backgroundPhotoOpacity = BackgroundPhotoOpacityDefault;

        /// <summary>
        /// Float, not double like the opacity above, so assignments from double values need an
        /// explicit cast.
        /// </summary>
        private float _elementHighlightSize = ElementHighlightSizeDefault;

        /// <summary>
        /// The two dash values are separate floats rather than an array, so each one is read and
        /// written on its own.
        /// </summary>
        private float _perimeterStrokeDash1 = PerimeterStrokeDash1Default;

        private float _perimeterStrokeDash2 = PerimeterStrokeDash2Default;

        private bool _newPatternRemoveEntities = NewPatternRemoveEntitiesDefault;

        private SeamStyle _seamStyle = SeamStyleDefault;

        #endregion

        #region Snapping

        /// <summary>
        /// Stored as a plain double with no unit in its type; check the code that reads it before
        /// changing the default.
        /// </summary>
        private double _allowedDurationCreatingIntersectionSnapPoints = AllowedDurationCreatingIntersectionSnapPointsDefault;

        private bool _isCreatingSnapPointsFromElementIntersections = IsCreatingSnapPointsFromElementIntersectionsDefault;

        private bool _isCreatingSnapPointsFromGuideIntersections = IsCreatingSnapPointsFromGuideIntersectionsDefault;

        private bool _isCreatingTangentSnapPoints = IsCreatingTangentSnapPointsDefault;

        private bool _isCreatingTangentSnapPointsOnDistanceGuides = IsCreatingTangentSnapPointsOnDistanceGuidesDefault;

        private bool _isCreatingPerpendicularSnapPoints = IsCreatingPerpendicularSnapPointsDefault;

        private bool _isCreatingPerpendicularSnapPointsOnGuides = IsCreatingPerpendicularSnapPointsOnGuidesDefault;

        private bool _isAllowingSnappingToGuideCenter = IsAllowingSnappingToGuideCenterDefault;

        private bool _isAllowingSnappingToGuideLines = IsAllowingSnappingToGuideLinesDefault;

        #endregion

        #region Grid

        private bool _isShowingGrid = IsShowingGridDefault;

        private bool _isShowingGridLabels = IsShowingGridLabelsDefault;

        private bool _isSnappingToGrid = IsSnappingToGridDefault;

        private bool _isHidingCentermarkWithGrid = IsHidingCentermarkWithGridDefault;

        /// <summary>
        /// The enum field is named ScalingMode while its type says ScalingFormulaType; both refer
        /// to this one value.
        /// </summary>
        private GridScalingFormulaType _gridScalingMode = GridScalingModeDefault;

        private double _gridCellSpacing = GridCellSpacingDefault;

        private bool _isGridCellSpacingMinimum = IsGridCellSpacingMinimumDefault;

        private int _gridDensity = GridDensityDefault;

        private bool _isUsingAlternatingColorsOnGridRows = IsUsingAlternatingColorsOnGridRowsDefault;

        private bool _isUsingAlternatingColorsOnGridColumns = IsUsingAlternatingColorsOnGridColumnsDefault;

        private bool _isSwappingAlternatingColors = IsSwappingAlternatingColorsDefault;

        private bool _isUsingGridBackdrop = IsUsingGridBackdropDefault;

        private double _gridBackdropOpacity = GridBackdropOpacityDefault;

        private string _gridFontFamilyName = GridFontFamilyNameDefault;

        private float _gridFontSize = GridFontSizeDefault;

        /// <summary>
        /// The field holds whatever list reference the default member yields, and nothing here
        /// copies it; this is the only reference-type collection among these fields.
        /// </summary>
        private List<GridColorPresetSettings> _gridColorPresets = GridColorPresetsDefault;

        /// <summary>
        /// An int, not a reference to a GridColorPresetSettings, so it only identifies a preset
        /// through the list above.
        /// </summary>
        private int _selectedGridColorPreset = SelectedGridColorPresetDefault;

        private double _radialSnappingDelta = RadialSnappingDeltaDefault;

        /// <summary>
        /// A divisor: a default of zero would make any division by it give infinity or NaN rather
        /// than throw, since it is a double.
        /// </summary>
        private double _radialSnappingMultiplierDivisor = RadialSnappingMultiplierDivisorDefault;

        private bool _isRotationSnapping = IsRotationSnappingDefault;

        private double _rotationSnappingDelta = RotationSnappingDeltaDefault;

        #endregion

        /// <summary>
        /// These four last-used tool references sit outside any region and are kept per entity
        /// kind, one each for point, continuous, text and barcode entities.
        /// </summary>
        private ToolReference _lastPointEntityPlottingToolReference = LastPointEntityPlottingToolReferenceDefault;

        private ToolReference _lastContinuousEntityPlottingToolReference = LastContinuousEntityPlottingToolReferenceDefault;

        private ToolReference _lastTextEntityPlottingToolReference = LastTextEntityPlottingToolReferenceDefault;

        private ToolReference _lastBarcodeEntityPlottingToolReference = LastBarcodeEntityPlottingToolReferenceDefault;

        #region Explorer

        private string _elementExplorerSortName = ElementExplorerSortNameDefault;

        /// <summary>
        /// Uses ListSortDirection from System.ComponentModel, the same enum WPF sort descriptions
        /// use, paired with the sort name above.
        /// </summary>
        private ListSortDirection _elementExplorerSortDirection = ElementExplorerSortDirectionDefault;

        #endregion

        #region Selection

        private bool _keepElementsHighlightedWhenSelected = KeepElementsHighlightedWhenSelectedDefault;

        #endregion

        #region Snap Point Detection

        /// <summary>
        /// PointSize is a type from the referenced libraries, distinct from the WPF Size used for
        /// the window.
        /// </summary>
        private PointSize _pointSize = PointSizeDefault;

        private bool _isShowingSnapPointDetectionRadius = IsShowingSnapPointDetectionRadiusDefault;

        private double _snapPointDetectionRadius = SnapPointDetectionRadiusDefault;

        private double _snapDistance = SnapDistanceDefault;

        /// <summary>
        /// Grouped under snap point detection even though its name does not mention snapping.
        /// </summary>
        private bool _isCreatingOriginals = IsCreatingOriginalsDefault;

        #endregion

        #region Selection Visuals

        private bool _isShowingSelectionCenterPoint = IsShowingSelectionCenterPointDefault;

        #endregion

        #region Miscellaneous Settings

        /// <summary>
        /// The fields from here to the column flags have no property in this region, unlike the
        /// column options that follow.
        /// </summary>
        private bool _isPreventingCreateOnMouseDown = IsPreventingCreateOnMouseDownDefault;
        private bool _isRotatingBackgroundImageInRotateAction = IsRotatingBackgroundImageInRotateActionDefault;
        private bool _isPatternCollectionTileLayout = IsPatternCollectionTileLayoutDefault;
        private bool _isShowingDetailsColumn = IsShowingDetailsColumnDefault;
        private bool _isShowingSeamToolColumn = IsShowingSeamToolColumnDefault;
        private bool _isShowingSeamWidthColumn = IsShowingSeamWidthColumnDefault;
        private bool _isShowingNotchesColumn = IsShowingNotchesColumnDefault;
        /// <summary>
        /// Bindable flag for the notches column; changing it also notifies the derived
        /// NotchesColumnVisibility.
        /// </summary>
        public bool IsShowingNotchesColumn
        {
            get => _isShowingNotchesColumn;
            set
            {
                // Set receives the property name through a lambda rather than a string, so a
                // rename keeps the notification in step; it stores the value in the ref field and
                // raises change for this property.
                Set(() => IsShowingNotchesColumn, ref _isShowingNotchesColumn, value);
                // Runs after Set so that listeners reading the visibility see the new flag.
                // Example: going from false to true, Set stores true and notifies
                // IsShowingNotchesColumn, then this line makes bindings re-read the visibility,
                // which calls GetVisibility(true). The return value of Set is ignored, so this
                // notification is raised on every assignment, even one that leaves the value
                // unchanged.
                RaisePropertyChanged(() => NotchesColumnVisibility);
            }
        }
        /// <summary>
        /// Has no backing field and is recomputed on each read, which is why the setter above must
        /// raise its change explicitly; a binding would not refresh on its own.
        /// </summary>
        public Visibility NotchesColumnVisibility => GetVisibility(IsShowingNotchesColumn);

        private bool _isShowingAnchorsColumn = IsShowingAnchorsColumnDefault;
        /// <summary>
        /// Same flag-plus-visibility pattern as the notches column: store via Set, then notify
        /// AnchorsColumnVisibility.
        /// </summary>
        public bool IsShowingAnchorsColumn
        {
            get => _isShowingAnchorsColumn;
            set
            {
                Set(() => IsShowingAnchorsColumn, ref _isShowingAnchorsColumn, value);
                RaisePropertyChanged(() => AnchorsColumnVisibility);
            }
        }
        public Visibility AnchorsColumnVisibility => GetVisibility(IsShowingAnchorsColumn);
        private bool _isShowingAlignmentColumn = IsShowingAlignmentColumnDefault;
        /// <summary>
        /// Same pattern; the setter must keep its second notification, or views bound to
        /// AlignmentColumnVisibility would keep the old state.
        /// </summary>
        public bool IsShowingAlignmentColumn
        {
            get => _isShowingAlignmentColumn;
            set
            {
                Set(() => IsShowingAlignmentColumn, ref _isShowingAlignmentColumn, value);
                RaisePropertyChanged(() => AlignmentColumnVisibility);
            }
        }
        public Visibility AlignmentColumnVisibility => GetVisibility(IsShowingAlignmentColumn);
        private bool _isShowingRegisterMarkerColumn = IsShowingRegisterMarkerColumnDefault;
        /// <summary>
        /// Same pattern for the register marker column.
        /// </summary>
        public bool IsShowingRegisterMarkerColumn
        {
            get => _isShowingRegisterMarkerColumn;
            set
            {
                Set(() => IsShowingRegisterMarkerColumn, ref _isShowingRegisterMarkerColumn, value);
                RaisePropertyChanged(() => RegisterMarkerColumnVisibility);
            }
        }
        public Visibility RegisterMarkerColumnVisibility => GetVisibility(IsShowingRegisterMarkerColumn);


        private bool _isShowingGroupedColumn = IsShowingGroupedColumnDefault;
        /// <summary>
        /// Same pattern for the grouped column.
        /// </summary>
        public bool IsShowingGroupedColumn
        {
            get => _isShowingGroupedColumn;
            set
            {
                Set(() => IsShowingGroupedColumn, ref _isShowingGroupedColumn, value);
                RaisePropertyChanged(() => GroupedColumnVisibility);
            }
        }
        public Visibility GroupedColumnVisibility => GetVisibility(IsShowingGroupedColumn);

        private bool _isShowingPriorityColumn = IsShowingPriorityColumnDefault;
        /// <summary>
        /// Same pattern for the priority column.
        /// </summary>
        public bool IsShowingPriorityColumn
        {
            get => _isShowingPriorityColumn;
            set
            {
                Set(() => IsShowingPriorityColumn, ref _isShowingPriorityColumn, value);
                RaisePropertyChanged(() => PriorityColumnVisibility);
            }
        }
        public Visibility PriorityColumnVisibility => GetVisibility(IsShowingPriorityColumn);

        private bool _isShowingPerimeterColumn = IsShowingPerimeterColumnDefault;
        /// <summary>
        /// Same pattern for the perimeter column.
        /// </summary>
        public bool IsShowingPerimeterColumn
        {
            get => _isShowingPerimeterColumn;
            set
            {
                Set(() => IsShowingPerimeterColumn, ref _isShowingPerimeterColumn, value);
                RaisePropertyChanged(() => PerimeterColumnVisibility);
            }
        }
        public Visibility PerimeterColumnVisibility => GetVisibility(IsShowingPerimeterColumn);

        private bool _isShowingPerimeterExcludeColumn = IsShowingPerimeterExcludeColumnDefault;
        /// <summary>
        /// Same pattern for the perimeter exclude column; its visibility property is independent of
        /// the perimeter column's.
        /// </summary>
        public bool IsShowingPerimeterExcludeColumn
        {
            get => _isShowingPerimeterExcludeColumn;
            set
            {
                Set(() => IsShowingPerimeterExcludeColumn, ref _isShowingPerimeterExcludeColumn, value);
                RaisePropertyChanged(() => PerimeterExcludeColumnVisibility);
            }
        }
        public Visibility PerimeterExcludeColumnVisibility => GetVisibility(IsShowingPerimeterExcludeColumn);
        private bool _isCreatingSingleNotchesFreehand = IsCreatingSingleNotchesFreehandDefault;
        /// <summary>
        /// Unlike the column flags above, this option has no derived Visibility property, so its
        /// setter only calls Set and raises change for itself.
        /// </summary>
        public bool IsCreatingSingleNotchesFreehand
        {
            get => _isCreatingSingleNotchesFreehand;
            set => Set(() => IsCreatingSingleNotchesFreehand, ref _isCreatingSingleNotchesFreehand, value);
        }

        #endregion
    }
}
