/*
 * Exposes the pattern editor's options as properties: settings objects for each tool, display and
 * grid formatting, snapping, plotting tool references, element explorer sorting and library column
 * visibility. Every setter goes through the inherited Set helper, which receives the property
 * expression and the backing field by reference. Most numeric setters first pass the incoming
 * value through MinMax, or through Math.Min/Math.Max, using named bounds. The static properties
 * ending in Default build a new instance on each read. A few getters derive their value:
 * GridFontFamilyName falls back to a default, one duration is bounded on read, FontFamilyNames
 * lists the system fonts that are not symbol fonts, and the three Visibility properties follow
 * their flags, whose setters raise an extra change for them.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Pattern
{
	public partial class PatternEditorSettings : SettingsBase, IEditorSettings
	{
		#region Properties - Tools

		#region Properties - Tools - Replacing

		/// <summary>
		/// Each tool's settings object is held by reference. Assigning a new object goes through
		/// Set, but changing members of the object already held never runs this setter.
		/// </summary>
		public ArcFitToolSettings ArcFitToolSettings
		{
			get => this._arcFitToolSettings;
			set => Set(() => ArcFitToolSettings, ref this._arcFitToolSettings, value);
		}

		/// <summary>
		/// An expression-bodied static getter, so every read creates a separate
		/// ArcOffsetToolSettings. Callers that change the returned default do not affect later
		/// reads or any stored setting. The other Default properties below behave the same way.
		/// </summary>
		public static ArcOffsetToolSettings ArcOffsetToolSettingsDefault => new ArcOffsetToolSettings();

		public ArcOffsetToolSettings ArcOffsetToolSettings
		{
			get => this._arcOffsetToolSettings;
			set => Set(() => ArcOffsetToolSettings, ref this._arcOffsetToolSettings, value);
		}

		public static ConvertToBezierToolSettings ConvertToBezierToolSettingsDefault => new ConvertToBezierToolSettings();

		public ConvertToBezierToolSettings ConvertToBezierToolSettings
		{
			get => this._convertToBezierToolSettings;
			set => Set(() => ConvertToBezierToolSettings, ref this._convertToBezierToolSettings, value);
		}

		public static BezierFitToolSettings BezierFitToolSettingsDefault => new BezierFitToolSettings();

		public BezierFitToolSettings BezierFitToolSettings
		{
			get => this._bezierFitToolSettings;
			set => Set(() => BezierFitToolSettings, ref this._bezierFitToolSettings, value);
		}

		public static ArcFilletToolSettings ArcFilletToolSettingsDefault => new ArcFilletToolSettings();

		public ArcFilletToolSettings ArcFilletToolSettings
		{
			get => this._arcFilletToolSettings;
			set => Set(() => ArcFilletToolSettings, ref this._arcFilletToolSettings, value);
		}

		public static BezierFilletToolSettings BezierFilletToolSettingsDefault => new BezierFilletToolSettings();

		public BezierFilletToolSettings BezierFilletToolSettings
		{
			get => this._bezierFilletToolSettings;
			set => Set(() => BezierFilletToolSettings, ref this._bezierFilletToolSettings, value);
		}

		#endregion Properties - Tools - Replacing

		#region Properties - Tools - Guides

		public static AngleGuideToolSettings AngleGuideToolSettingsDefault => new AngleGuideToolSettings();

		public AngleGuideToolSettings AngleGuideToolSettings
		{
			get => this._angleGuideToolSettings;
			set => Set(() => AngleGuideToolSettings, ref this._angleGuideToolSettings, value);
		}

		public static DistanceGuideToolSettings DistanceGuideToolSettingsDefault => new DistanceGuideToolSettings();

		public DistanceGuideToolSettings DistanceGuideToolSettings
		{
			get => this._distanceGuideToolSettings;
			set => Set(() => DistanceGuideToolSettings, ref this._distanceGuideToolSettings, value);
		}

		public static TangentGuideToolSettings TangentGuideToolSettingsDefault => new TangentGuideToolSettings();

		public TangentGuideToolSettings TangentGuideToolSettings
		{
			get => this._tangentGuideToolSettings;
			set => Set(() => TangentGuideToolSettings, ref this._tangentGuideToolSettings, value);
		}

		#endregion Properties - Tools - Guides

		#region Properties - Tools - Optimizing

		public static PlotPriorityToolSettings PlotPriorityToolSettingsDefault => new PlotPriorityToolSettings();

		public PlotPriorityToolSettings PlotPriorityToolSettings
		{
			get => this._plotPriorityToolSettings;
			set => Set(() => PlotPriorityToolSettings, ref this._plotPriorityToolSettings, value);
		}

		#endregion Properties - Tools - Optimizing

		#endregion Properties - Tools

		#region Display

		public bool IsShowingGeometryPointSelectionPreview
		{
			get => this._isShowingGeometryPointSelectionPreview;
			set => Set(() => IsShowingGeometryPointSelectionPreview, ref this._isShowingGeometryPointSelectionPreview, value);
		}

		#region Opacity

		/// <summary>
		/// The setter bounds the value to 0 through 100, so opacity is held on a percent-like scale
		/// rather than 0 to 1. The getter returns the field without bounding it again.
		/// </summary>
		public double BackgroundPhotoOpacity
		{
			get => this._backgroundPhotoOpacity;
			set => Set(() => BackgroundPhotoOpacity, ref this._backgroundPhotoOpacity, value.MinMax(0d, 100d));
		}

		#endregion Opacity

		#region Either formatting

		/// <summary>
		/// The setter clamps explicitly with Math.Max and then Math.Min. A value below
		/// MinimumElementHighlightSize becomes that minimum, and a value above
		/// MaximumElementHighlightSize becomes that maximum. If the minimum were ever larger than
		/// the maximum, the Math.Min step would make the result the maximum.
		/// </summary>
		public float ElementHighlightSize
		{
			get => this._elementHighlightSize;
			set => Set(() => ElementHighlightSize, ref this._elementHighlightSize, Math.Min(Math.Max(value, MinimumElementHighlightSize), MaximumElementHighlightSize));
		}

		/// <summary>
		/// Both dash lengths share the same MinimumStrokeDashSize and MaximumStrokeDashSize bounds.
		/// Each one is bounded on its own, and nothing here relates Dash1 to Dash2.
		/// </summary>
		public float PerimeterStrokeDash1
		{
			get => this._perimeterStrokeDash1;
			set => Set(() => PerimeterStrokeDash1, ref this._perimeterStrokeDash1, value.MinMax(MinimumStrokeDashSize, MaximumStrokeDashSize));
		}

		public float PerimeterStrokeDash2
		{
			get => this._perimeterStrokeDash2;
			set => Set(() => PerimeterStrokeDash2, ref this._perimeterStrokeDash2, value.MinMax(MinimumStrokeDashSize, MaximumStrokeDashSize));
		}

		#endregion

		#region Patterns

		public bool NewPatternRemoveEntities
		{
			get => this._newPatternRemoveEntities;
			set => Set(() => NewPatternRemoveEntities, ref this._newPatternRemoveEntities, value);
		}

		/// <summary>
		/// An iterator, so each enumeration yields the same three values in the fixed order Extend,
		/// Slant, Square. The list is not tied to whatever value SeamStyle currently holds.
		/// </summary>
		public IEnumerable<SeamStyle> SeamStyles
		{
			get
			{
				yield return SeamStyle.Extend;
				yield return SeamStyle.Slant;
				yield return SeamStyle.Square;
			}
		}

		/// <summary>
		/// The setter accepts any SeamStyle value. It does not check the value against the
		/// SeamStyles sequence above.
		/// </summary>
		public SeamStyle SeamStyle
		{
			get => this._seamStyle;
			set => Set(() => SeamStyle, ref this._seamStyle, value);
		}

		#endregion Patterns

		#endregion Display

		#region Behavior

		#region Behavior - Creation

		/// <summary>
		/// Unlike the other bounded settings, the getter applies the same MinMax bounds as the
		/// setter. The returned value is therefore bounded even if the field holds a value that
		/// bypassed the setter.
		/// </summary>
		public double AllowedDurationCreatingIntersectionSnapPoints
		{
			get => this._allowedDurationCreatingIntersectionSnapPoints.MinMax(MinimumAllowedDurationCreatingIntersectionSnapPoints, MaximumAllowedDurationCreatingIntersectionSnapPoints);
			set => Set(() => AllowedDurationCreatingIntersectionSnapPoints, ref this._allowedDurationCreatingIntersectionSnapPoints, value.MinMax(MinimumAllowedDurationCreatingIntersectionSnapPoints, MaximumAllowedDurationCreatingIntersectionSnapPoints));
		}

		/// <summary>
		/// The snap-point creation flags below are independent booleans. In particular, the setters
		/// for the OnDistanceGuides and OnGuides variants do not read or change their parent flags.
		/// </summary>
		public bool IsCreatingSnapPointsFromElementIntersections
		{
			get => this._isCreatingSnapPointsFromElementIntersections;
			set => Set(() => IsCreatingSnapPointsFromElementIntersections, ref this._isCreatingSnapPointsFromElementIntersections, value);
		}

		public bool IsCreatingSnapPointsFromGuideIntersections
		{
			get => this._isCreatingSnapPointsFromGuideIntersections;
			set => Set(() => IsCreatingSnapPointsFromGuideIntersections, ref this._isCreatingSnapPointsFromGuideIntersections, value);
		}

		public bool IsCreatingTangentSnapPoints
		{
			get => this._isCreatingTangentSnapPoints;
			set => Set(() => IsCreatingTangentSnapPoints, ref this._isCreatingTangentSnapPoints, value);
		}

		public bool IsCreatingTangentSnapPointsOnDistanceGuides
		{
			get => this._isCreatingTangentSnapPointsOnDistanceGuides;
			set => Set(() => IsCreatingTangentSnapPointsOnDistanceGuides, ref this._isCreatingTangentSnapPointsOnDistanceGuides, value);
		}

		public bool IsCreatingPerpendicularSnapPoints
		{
			get => this._isCreatingPerpendicularSnapPoints;
			set => Set(() => IsCreatingPerpendicularSnapPoints, ref this._isCreatingPerpendicularSnapPoints, value);
		}

		public bool IsCreatingPerpendicularSnapPointsOnGuides
		{
			get => this._isCreatingPerpendicularSnapPointsOnGuides;
			set => Set(() => IsCreatingPerpendicularSnapPointsOnGuides, ref this._isCreatingPerpendicularSnapPointsOnGuides, value);
		}

		public bool IsAllowingSnappingToGuideCenter
		{
			get => this._isAllowingSnappingToGuideCenter;
			set => Set(() => IsAllowingSnappingToGuideCenter, ref this._isAllowingSnappingToGuideCenter, value);
		}

		public bool IsAllowingSnappingToGuideLines
		{
			get => this._isAllowingSnappingToGuideLines;
			set => Set(() => IsAllowingSnappingToGuideLines, ref this._isAllowingSnappingToGuideLines, value);
		}

		#endregion Behavior - Creation

		#region Behavior - Grid

		public bool IsShowingGrid
		{
			get => this._isShowingGrid;
			set => Set(() => IsShowingGrid, ref this._isShowingGrid, value);
		}

		public bool IsShowingGridLabels
		{
			get => this._isShowingGridLabels;
			set => Set(() => IsShowingGridLabels, ref this._isShowingGridLabels, value);
		}

		public bool IsSnappingToGrid
		{
			get => this._isSnappingToGrid;
			set => Set(() => IsSnappingToGrid, ref this._isSnappingToGrid, value);
		}

		public bool IsHidingCentermarkWithGrid
		{
			get => this._isHidingCentermarkWithGrid;
			set => Set(() => IsHidingCentermarkWithGrid, ref this._isHidingCentermarkWithGrid, value);
		}

		/// <summary>
		/// Stores the chosen GridScalingFormulaType as given.
		/// </summary>
		public GridScalingFormulaType GridScalingMode
		{
			get => this._gridScalingMode;
			set => Set(() => GridScalingMode, ref this._gridScalingMode, value);
		}

		/// <summary>
		/// The lower bound is the literal 0.0195 rather than a named constant. The upper bound is
		/// double.MaxValue, so in practice only values below the floor are changed.
		/// </summary>
		public double GridCellSpacing
		{
			get => this._gridCellSpacing;
			set => Set(() => GridCellSpacing, ref this._gridCellSpacing, value.MinMax(0.0195, double.MaxValue));
		}

		/// <summary>
		/// This flag is stored independently of GridCellSpacing. Setting either one leaves the
		/// other unchanged.
		/// </summary>
		public bool IsGridCellSpacingMinimum
		{
			get => this._isGridCellSpacingMinimum;
			set => Set(() => IsGridCellSpacingMinimum, ref this._isGridCellSpacingMinimum, value);
		}

		/// <summary>
		/// MinimumGridDensity and MaximumGridDensity are cast to int before being passed to MinMax,
		/// so the bounds used are the converted int values.
		/// </summary>
		public int GridDensity
		{
			get => this._gridDensity;
			set => Set(() => GridDensity, ref this._gridDensity, value.MinMax((int)MinimumGridDensity, (int)MaximumGridDensity));
		}

		public bool IsUsingAlternatingColorsOnGridRows
		{
			get => this._isUsingAlternatingColorsOnGridRows;
			set => Set(() => IsUsingAlternatingColorsOnGridRows, ref this._isUsingAlternatingColorsOnGridRows, value);
		}

		public bool IsUsingAlternatingColorsOnGridColumns
		{
			get => this._isUsingAlternatingColorsOnGridColumns;
			set => Set(() => IsUsingAlternatingColorsOnGridColumns, ref this._isUsingAlternatingColorsOnGridColumns, value);
		}

		public bool IsSwappingAlternatingColors
		{
			get => this._isSwappingAlternatingColors;
			set => Set(() => IsSwappingAlternatingColors, ref this._isSwappingAlternatingColors, value);
		}

		#region Grid Backdrop

		public bool IsUsingGridBackdrop
		{
			get => this._isUsingGridBackdrop;
			set => Set(() => IsUsingGridBackdrop, ref this._isUsingGridBackdrop, value);
		}

		/// <summary>
		/// The backdrop opacity is bounded by its own named limits, separate from
		/// BackgroundPhotoOpacity's fixed 0 to 100 range.
		/// </summary>
		public double GridBackdropOpacity
		{
			get => this._gridBackdropOpacity;
			set => Set(() => GridBackdropOpacity, ref this._gridBackdropOpacity, value.MinMax(MinimumGridBackdropOpacity, MaximumGridBackdropOpacity));
		}

		#endregion Grid Backdrop

		#region Grid Labels Formatting

		/// <summary>
		/// Returns false as soon as any typeface in the family yields a glyph typeface whose Symbol
		/// flag is set. A typeface that throws, or whose TryGetGlyphTypeface fails, is skipped and
		/// the loop continues. If enumerating the typefaces throws, or the family has none, the
		/// method returns true, so the family is treated as a non-symbol font.
		/// </summary>
		private static bool IsFontFamilyNonSymbols(FontFamily fontFamily)
		{
			try
			{
				foreach (object typeFaceAsObject in fontFamily.GetTypefaces())
				{
					try
					{
						// GetTypefaces is enumerated as object, and each element is cast to
						// Typeface here. The cast sits inside the inner try, so a failure affects
						// only that element.
						if (((Typeface)typeFaceAsObject).TryGetGlyphTypeface(out GlyphTypeface glyphTypeface) && glyphTypeface.Symbol)
							return false;
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			// This line is reached when no typeface is flagged as a symbol font, including after
			// any exception was swallowed.
			return true;
		}

		/// <summary>
		/// A deferred query: each read of the property builds a new query over
		/// Fonts.SystemFontFamilies, and each enumeration runs the symbol check again for every
		/// family. The result is the families' Source strings sorted with the default string
		/// comparer. Duplicate names are not removed.
		/// </summary>
		public IEnumerable<string> FontFamilyNames => (from f in Fonts.SystemFontFamilies
													   where IsFontFamilyNonSymbols(f)
													   select f.Source into n
													   orderby n
													   select n);

		/// <summary>
		/// The getter substitutes GridFontFamilyNameDefault when the field is null, empty or
		/// whitespace. The setter stores the value unchanged. For example, after setting "   " the
		/// field holds the spaces, but reading the property returns the default name.
		/// </summary>
		public string GridFontFamilyName
		{
			get => string.IsNullOrWhiteSpace(this._gridFontFamilyName) ? GridFontFamilyNameDefault : this._gridFontFamilyName;
			set => Set(() => GridFontFamilyName, ref this._gridFontFamilyName, value);
		}

		/// <summary>
		/// MinimumGridFontSize and MaximumGridFontSize are cast to float before bounding, to match
		/// the float property type.
		/// </summary>
		public float GridFontSize
		{
			get => this._gridFontSize;
			set => Set(() => GridFontSize, ref this._gridFontSize, value.MinMax((float)MinimumGridFontSize, (float)MaximumGridFontSize));
		}

		#endregion Grid Labels Formatting

		#region Grid Color Presets

		/// <summary>
		/// Returns a new, empty list on each read, so the caller owns it and can fill it without
		/// touching another instance.
		/// </summary>
		public static List<GridColorPresetSettings> GridColorPresetsDefault => new List<GridColorPresetSettings>();

		/// <summary>
		/// The list is held by reference. Adding or removing presets in it does not go through the
		/// setter.
		/// </summary>
		public List<GridColorPresetSettings> GridColorPresets
		{
			get => this._gridColorPresets;
			set => Set(() => GridColorPresets, ref this._gridColorPresets, value);
		}

		/// <summary>
		/// The selected preset is stored as a plain int. This setter does not check it against the
		/// number of entries in GridColorPresets.
		/// </summary>
		public int SelectedGridColorPreset
		{
			get => this._selectedGridColorPreset;
			set => Set(() => SelectedGridColorPreset, ref this._selectedGridColorPreset, value);
		}

		#endregion Grid Color Presets

		#endregion Behavior - Grid

		#region Behavior - Magnets

		#region Behavior - Magnets - Radial

		/// <summary>
		/// RadialSnappingDelta and RadialSnappingMultiplierDivisor each have their own named
		/// minimum and maximum. The setters bound the incoming value and do not bound the getters.
		/// </summary>
		public double RadialSnappingDelta
		{
			get => this._radialSnappingDelta;
			set => Set(() => RadialSnappingDelta, ref this._radialSnappingDelta, value.MinMax(MinimumRadialSnappingDelta, MaximumRadialSnappingDelta));
		}

		public double RadialSnappingMultiplierDivisor
		{
			get => this._radialSnappingMultiplierDivisor;
			set => Set(() => RadialSnappingMultiplierDivisor, ref this._radialSnappingMultiplierDivisor, value.MinMax(MinimumRadialSnappingMultiplierDivisor, MaximumRadialSnappingMultiplierDivisor));
		}

		public bool IsRotationSnapping
		{
			get => this._isRotationSnapping;
			set => Set(() => IsRotationSnapping, ref this._isRotationSnapping, value);
		}

		/// <summary>
		/// The delta is bounded and stored whether or not IsRotationSnapping is on. The two
		/// settings are independent here.
		/// </summary>
		public double RotationSnappingDelta
		{
			get => this._rotationSnappingDelta;
			set => Set(() => RotationSnappingDelta, ref this._rotationSnappingDelta, value.MinMax(MinimumRotationSnappingDelta, MaximumRotationSnappingDelta));
		}

		#endregion Behavior - Magnets - Radial

		#endregion Behavior - Magnets

		#region Behavior - Plotting

		#region Plot Tool References

		/// <summary>
		/// The four default tool references differ only in process type: points default to Drill,
		/// continuous entities to Cut, text to Mark and barcodes to Print. Each default passes 0 as
		/// the second argument, and each read builds a new ToolReference.
		/// </summary>
		public static ToolReference LastPointEntityPlottingToolReferenceDefault => new ToolReference(ProcessType.Drill, 0);

		public ToolReference LastPointEntityPlottingToolReference
		{
			get => this._lastPointEntityPlottingToolReference;
			set => Set(() => LastPointEntityPlottingToolReference, ref this._lastPointEntityPlottingToolReference, value);
		}

		public static ToolReference LastContinuousEntityPlottingToolReferenceDefault => new ToolReference(ProcessType.Cut, 0);

		public ToolReference LastContinuousEntityPlottingToolReference
		{
			get => this._lastContinuousEntityPlottingToolReference;
			set => Set(() => LastContinuousEntityPlottingToolReference, ref this._lastContinuousEntityPlottingToolReference, value);
		}

		public static ToolReference LastTextEntityPlottingToolReferenceDefault => new ToolReference(ProcessType.Mark, 0);

		public ToolReference LastTextEntityPlottingToolReference
		{
			get => this._lastTextEntityPlottingToolReference;
			set => Set(() => LastTextEntityPlottingToolReference, ref this._lastTextEntityPlottingToolReference, value);
		}

		public static ToolReference LastBarcodeEntityPlottingToolReferenceDefault => new ToolReference(ProcessType.Print, 0);

		public ToolReference LastBarcodeEntityPlottingToolReference
		{
			get => this._lastBarcodeEntityPlottingToolReference;
			set => Set(() => LastBarcodeEntityPlottingToolReference, ref this._lastBarcodeEntityPlottingToolReference, value);
		}

		#endregion

		#endregion Behavior - Plotting

		#region Element Explorer

		/// <summary>
		/// The sort name is stored as given, including null. This code does not check it against
		/// any column.
		/// </summary>
		public string ElementExplorerSortName
		{
			get => this._elementExplorerSortName;
			set => Set(() => ElementExplorerSortName, ref this._elementExplorerSortName, value);
		}

		/// <summary>
		/// Uses System.ComponentModel.ListSortDirection, so the value is either Ascending or
		/// Descending.
		/// </summary>
		public ListSortDirection ElementExplorerSortDirection
		{
			get => this._elementExplorerSortDirection;
			set => Set(() => ElementExplorerSortDirection, ref this._elementExplorerSortDirection, value);
		}

		public bool KeepElementsHighlightedWhenSelected
		{
			get => this._keepElementsHighlightedWhenSelected;
			set => Set(() => KeepElementsHighlightedWhenSelected, ref this._keepElementsHighlightedWhenSelected, value);
		}

		#endregion Element Explorer

		#endregion Behavior

		#region Point Size

		public PointSize PointSize
		{
			get => this._pointSize;
			set => Set(() => PointSize, ref this._pointSize, value);
		}

		#endregion Point Size

		#region Snap Point Detection Radius

		public bool IsShowingSnapPointDetectionRadius
		{
			get => this._isShowingSnapPointDetectionRadius;
			set => Set(() => IsShowingSnapPointDetectionRadius, ref this._isShowingSnapPointDetectionRadius, value);
		}

		/// <summary>
		/// The detection radius and SnapDistance below are each bounded by their own named limits.
		/// Nothing here keeps one larger or smaller than the other.
		/// </summary>
		public double SnapPointDetectionRadius
		{
			get => this._snapPointDetectionRadius;
			set => Set(() => SnapPointDetectionRadius, ref this._snapPointDetectionRadius, value.MinMax(MinimumSnapPointDetectionRadius, MaximumSnapPointDetectionRadius));
		}

		public double SnapDistance
		{
			get => this._snapDistance;
			set => Set(() => SnapDistance, ref this._snapDistance, value.MinMax(MinimumSnapDistance, MaximumSnapDistance));
		}

		#endregion Snap Point Detection Radius

		#region Originals

		public bool IsCreatingOriginals
		{
			get => this._isCreatingOriginals;
			set => Set(() => IsCreatingOriginals, ref this._isCreatingOriginals, value);
		}

		#endregion Originals

		#region Selection Center Point

		public bool IsShowingSelectionCenterPoint
		{
			get => this._isShowingSelectionCenterPoint;
			set => Set(() => IsShowingSelectionCenterPoint, ref this._isShowingSelectionCenterPoint, value);
		}

		#endregion Selection Center Point

		#region Mouse-down/Mouse-move behavior

		public bool IsPreventingCreateOnMouseDown
		{
			get => this._isPreventingCreateOnMouseDown;
			set => Set(() => IsPreventingCreateOnMouseDown, ref this._isPreventingCreateOnMouseDown, value);
		}

		public bool IsRotatingBackgroundImageInRotateAction
		{
			get => this._isRotatingBackgroundImageInRotateAction;
			set => Set(() => IsRotatingBackgroundImageInRotateAction, ref this._isRotatingBackgroundImageInRotateAction, value);
		}

		#endregion Mouse-down/Mouse-move behavior

		#region Library Layout

		/// <summary>
		/// True to show items as tiles, false to show items as table rows
		/// </summary>
		public bool IsPatternCollectionTileLayout
		{
			get => this._isPatternCollectionTileLayout;
			set => Set(() => IsPatternCollectionTileLayout, ref this._isPatternCollectionTileLayout, value);
		}

		#endregion Library Layout

		#region "Details" Column Visibility

		/// <summary>
		/// The setter stores the flag through Set and then always raises a change for
		/// DetailsColumnVisibility, even when the flag did not change. Raising after Set means
		/// listeners that re-read the Visibility see the new flag. DetailsColumnVisibility has no
		/// setter, so without this call its bindings would not learn that the flag changed.
		/// </summary>
		public bool IsShowingDetailsColumn
		{
			get => this._isShowingDetailsColumn;
			set
			{
				Set(() => IsShowingDetailsColumn, ref this._isShowingDetailsColumn, value);
				RaisePropertyChanged(() => DetailsColumnVisibility);
			}
		}

		/// <summary>
		/// Computed on every read from IsShowingDetailsColumn by passing the flag to GetVisibility.
		/// No separate field holds this value.
		/// </summary>
		public Visibility DetailsColumnVisibility => GetVisibility(IsShowingDetailsColumn);

		#endregion "Details" Column Visibility

		#region "Seam Tool" Column Visibility

		/// <summary>
		/// Uses the same pattern as the details column: Set first, then an unconditional change for
		/// SeamToolColumnVisibility so that it follows the flag.
		/// </summary>
		public bool IsShowingSeamToolColumn
		{
			get => this._isShowingSeamToolColumn;
			set
			{
				Set(() => IsShowingSeamToolColumn, ref this._isShowingSeamToolColumn, value);
				RaisePropertyChanged(() => SeamToolColumnVisibility);
			}
		}

		public Visibility SeamToolColumnVisibility => GetVisibility(IsShowingSeamToolColumn);

		#endregion "Seam Tool" Column Visibility

		#region "Seam Width" Column Visibility

		/// <summary>
		/// Uses the same pattern again: after the flag is stored, SeamWidthColumnVisibility is
		/// re-announced so that its bindings re-read GetVisibility.
		/// </summary>
		public bool IsShowingSeamWidthColumn
		{
			get => this._isShowingSeamWidthColumn;
			set
			{
				Set(() => IsShowingSeamWidthColumn, ref this._isShowingSeamWidthColumn, value);
				RaisePropertyChanged(() => SeamWidthColumnVisibility);
			}
		}

		public Visibility SeamWidthColumnVisibility => GetVisibility(IsShowingSeamWidthColumn);

		#endregion "Seam Width" Column Visibility
	}
}
