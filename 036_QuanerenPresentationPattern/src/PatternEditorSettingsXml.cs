/*
 * Converts a PatternEditorSettings object to an XML element and back, and lists the element names
 * of its version-1 format. ElementBuilder and ObjectBuilder each hold one static table that maps a
 * format version number to a private method, and both tables contain only version 1. The public
 * methods pass their table, the requested version and the other arguments to the shared
 * AtomicBuilder and AtomicReader helpers, which pick the method to run. The per-version methods in
 * turn call those helpers with version 1 and a null last argument. No state is kept apart from the
 * tables, which are filled once when each builder class is first used.
 */
namespace Quaneren.Presentation.Pattern
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Xml.Linq;
	using Quaneren.Core;
	using Quaneren.Core.Serialization;

	/// <summary>
	/// Holds only nested static classes, so nothing here is instantiated. The writer and the reader
	/// share no data except the version number 1 that both use.
	/// </summary>
	public static class PatternEditorSettingsXml
	{
		/// <summary>
		/// XName.Get with one string yields a name in no XML namespace. XName instances are
		/// atomized, so each field here is the same object as any equal name met elsewhere and
		/// compares by reference.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// Every local name in this class is spelled exactly like its field, so the C#
			/// identifier and the XML text match one to one. Renaming a field without its string,
			/// or the reverse, breaks that match.
			/// </summary>
			public static class V0001
			{
				public static readonly XName WindowLocation = XName.Get("WindowLocation");
				public static readonly XName WindowSize = XName.Get("WindowSize");
				public static readonly XName IsWindowMaximized = XName.Get("IsWindowMaximized");

				public static readonly XName DefaultPlottingTool = XName.Get("DefaultPlottingTool");

				public static readonly XName DetectionRange = XName.Get("DetectionRange");

				public static readonly XName SelectorToolSettings = XName.Get("SelectorToolSettings");

				public static readonly XName PointCreationToolSettings = XName.Get("PointCreationToolSettings");
				public static readonly XName ArcCreationToolSettings = XName.Get("ArcCreationToolSettings");
				public static readonly XName ArcSweepCreationToolSettings = XName.Get("ArcSweepCreationToolSettings");
				public static readonly XName BezierCreationToolSettings = XName.Get("BezierCreationToolSettings");
				public static readonly XName CircleCreationToolSettings = XName.Get("CircleCreationToolSettings");
				public static readonly XName EllipseCreationToolSettings = XName.Get("EllipseCreationToolSettings");
				public static readonly XName LineCreationToolSettings = XName.Get("LineCreationToolSettings");
				public static readonly XName PolyCreationToolSettings = XName.Get("PolyCreationToolSettings");
				public static readonly XName SplineCreationToolSettings = XName.Get("SplineCreationToolSettings");
				public static readonly XName RectangleCreationToolSettings = XName.Get("RectangleCreationToolSettings");
				public static readonly XName PolygonCreationToolSettings = XName.Get("PolygonCreationToolSettings");
				public static readonly XName TriangleCreationToolSettings = XName.Get("TriangleCreationToolSettings");
				public static readonly XName TextCreationToolSettings = XName.Get("TextCreationToolSettings");
				public static readonly XName FontCreationToolSettings = XName.Get("FontCreationToolSettings");
				public static readonly XName BarcodeCreationToolSettings = XName.Get("BarcodeCreationToolSettings");
				public static readonly XName NotchCreationToolSettings = XName.Get("NotchCreationToolSettings");
				public static readonly XName EvenlySpacedNotchCreationToolSettings = XName.Get("EvenlySpacedNotchCreationToolSettings");
				public static readonly XName AnchorCreationToolSettings = XName.Get("AnchorCreationToolSettings");

				public static readonly XName OriginToolSettings = XName.Get("OriginToolSettings");

				public static readonly XName BreakToolSettings = XName.Get("BreakToolSettings");
				public static readonly XName BreakAtCornersToolSettings = XName.Get("BreakAtCornersToolSettings");
				public static readonly XName AddRemovePointsToolSettings = XName.Get("AddRemovePointsToolSettings");
				public static readonly XName PointAtDistanceToolSettings = XName.Get("PointAtDistanceToolSettings");
				public static readonly XName AlignToolSettings = XName.Get("AlignToolSettings");
				public static readonly XName AlignParallelToolSettings = XName.Get("AlignParallelToolSettings");
				public static readonly XName LengthToolSettings = XName.Get("LengthToolSettings");
				public static readonly XName ExtendTrimToolSettings = XName.Get("ExtendTrimToolSettings");
				public static readonly XName ExtendTrimLegacyToolSettings = XName.Get("ExtendTrimLegacyToolSettings");
				public static readonly XName UseAdvancedExtendTrimTool = XName.Get("UseAdvancedExtendTrimTool");
				public static readonly XName MirrorToolSettings = XName.Get("MirrorToolSettings");
				public static readonly XName CombineToolSettings = XName.Get("CombineToolSettings");
				public static readonly XName MergeToolSettings = XName.Get("MergeToolSettings");
				public static readonly XName MoveToolSettings = XName.Get("MoveToolSettings");
				public static readonly XName RotateToolSettings = XName.Get("RotateToolSettings");
				public static readonly XName ScaleToolSettings = XName.Get("ScaleToolSettings");
				public static readonly XName ThinToolSettings = XName.Get("ThinToolSettings");
				public static readonly XName CircleToPointToolSettings = XName.Get("CircleToPointToolSettings");
				public static readonly XName DuplicateArrayToolSettings = XName.Get("DuplicateArrayToolSettings");
				public static readonly XName DuplicateDeltaToolSettings = XName.Get("DuplicateDeltaToolSettings");
				public static readonly XName DuplicateOffsetToolSettings = XName.Get("DuplicateOffsetToolSettings");
				public static readonly XName DuplicatePolarArrayToolSettings = XName.Get("DuplicatePolarArrayToolSettings");
				public static readonly XName DuplicatePositionToolSettings = XName.Get("DuplicatePositionToolSettings");
				public static readonly XName ConvertToSplineToolSettings = XName.Get("ConvertToSplineToolSettings");
				public static readonly XName ArcFitToolSettings = XName.Get("ArcFitToolSettings");
				public static readonly XName ArcOffsetToolSettings = XName.Get("ArcOffsetToolSettings");
				public static readonly XName ConvertToBezierToolSettings = XName.Get("ConvertToBezierToolSettings");
				public static readonly XName BezierFitToolSettings = XName.Get("BezierFitToolSettings");
				public static readonly XName ArcFilletToolSettings = XName.Get("ArcFilletToolSettings");
				public static readonly XName BezierFilletToolSettings = XName.Get("BezierFilletToolSettings");

				public static readonly XName AngleGuideToolSettings = XName.Get("AngleGuideToolSettings");
				public static readonly XName DistanceGuideToolSettings = XName.Get("DistanceGuideToolSettings");
				public static readonly XName TangentGuideToolSettings = XName.Get("TangentGuideToolSettings");

				public static readonly XName PlotPriorityToolSettings = XName.Get("PlotPriorityToolSettings");

				public static readonly XName IsShowingGeometryPointSelectionPreview = XName.Get("IsShowingGeometryPointSelectionPreview");
				public static readonly XName BackgroundPhotoOpacity = XName.Get("BackgroundPhotoOpacity");
				public static readonly XName ElementHighlightSize = XName.Get("ElementHighlightSize");
				public static readonly XName PerimeterStrokeDash1 = XName.Get("PerimeterStrokeDash1");
				public static readonly XName PerimeterStrokeDash2 = XName.Get("PerimeterStrokeDash2");
				public static readonly XName NewPatternRemoveEntities = XName.Get("NewPatternRemoveEntities");
				public static readonly XName NewPatternRemoveEntitiesUpdate = XName.Get("NewPatternRemoveEntitiesUpdate");
				public static readonly XName SeamStyle = XName.Get("SeamStyle");
				public static readonly XName AllowedDurationCreatingIntersectionSnapPoints = XName.Get("AllowedDurationCreatingIntersectionSnapPoints");

				public static readonly XName IsCreatingSnapPointsFromElementIntersections = XName.Get("IsCreatingSnapPointsFromElementIntersections");
				public static readonly XName IsCreatingSnapPointsFromGuideIntersections = XName.Get("IsCreatingSnapPointsFromGuideIntersections");
				public static readonly XName IsCreatingTangentSnapPoints = XName.Get("IsCreatingTangentSnapPoints");
				public static readonly XName IsCreatingTangentSnapPointsOnDistanceGuides = XName.Get("IsCreatingTangentSnapPointsOnDistanceGuides");
				public static readonly XName IsCreatingPerpendicularSnapPoints = XName.Get("IsCreatingPerpendicularSnapPoints");
				public static readonly XName IsCreatingPerpendicularSnapPointsOnGuides = XName.Get("IsCreatingPerpendicularSnapPointsOnGuides");
				public static readonly XName IsAllowingSnappingToGuideCenter = XName.Get("IsAllowingSnappingToGuideCenter");
				public static readonly XName IsAllowingSnappingToGuideLines = XName.Get("IsAllowingSnappingToGuideLines");

				public static readonly XName IsShowingGrid = XName.Get("IsShowingGrid");
				public static readonly XName IsShowingGridLabels = XName.Get("IsShowingGridLabels");
				public static readonly XName IsSnappingToGrid = XName.Get("IsSnappingToGrid");
				public static readonly XName IsHidingCentermarkWithGrid = XName.Get("IsHidingCentermarkWithGrid");
				public static readonly XName GridScalingMode = XName.Get("GridScalingMode");
				public static readonly XName GridCellSpacing = XName.Get("GridCellSpacing");
				public static readonly XName IsGridCellSpacingMinimum = XName.Get("IsGridCellSpacingMinimum");
				public static readonly XName GridDensity = XName.Get("GridDensity");
				public static readonly XName IsUsingAlternatingColorsOnGridRows = XName.Get("IsUsingAlternatingColorsOnGridRows");
				public static readonly XName IsUsingAlternatingColorsOnGridColumns = XName.Get("IsUsingAlternatingColorsOnGridColumns");
				public static readonly XName IsSwappingAlternatingColors = XName.Get("IsSwappingAlternatingColors");
				public static readonly XName IsUsingGridBackdrop = XName.Get("IsUsingGridBackdrop");
				public static readonly XName GridBackdropOpacity = XName.Get("GridBackdropOpacity");
				public static readonly XName GridFontFamilyName = XName.Get("GridFontFamilyName");
				public static readonly XName GridFontSize = XName.Get("GridFontSize");
				public static readonly XName GridColorPresets = XName.Get("GridColorPresets");
				public static readonly XName SelectedGridColorPreset = XName.Get("SelectedGridColorPreset");

				public static readonly XName RadialSnappingDelta = XName.Get("RadialSnappingDelta");
				public static readonly XName RadialSnappingMultiplierDivisor = XName.Get("RadialSnappingMultiplierDivisor");
				public static readonly XName IsRotationSnapping = XName.Get("IsRotationSnapping");
				public static readonly XName RotationSnappingDelta = XName.Get("RotationSnappingDelta");

				public static readonly XName LastPointEntityPlottingToolReference = XName.Get("LastPointEntityPlottingToolReference");
				public static readonly XName LastContinuousEntityPlottingToolReference = XName.Get("LastContinuousEntityPlottingToolReference");
				public static readonly XName LastTextEntityPlottingToolReference = XName.Get("LastTextEntityPlottingToolReference");
				public static readonly XName LastBarcodeEntityPlottingToolReference = XName.Get("LastBarcodeEntityPlottingToolReference");

				public static readonly XName ElementExplorerSortName = XName.Get("ElementExplorerSortName");
				public static readonly XName ElementExplorerSortDirection = XName.Get("ElementExplorerSortDirection");

				public static readonly XName KeepElementsHighlightedWhenSelected = XName.Get("KeepElementsHighlightedWhenSelected");

				public static readonly XName PointSize = XName.Get("PointSize");

				public static readonly XName IsShowingSnapPointDetectionRadius = XName.Get("IsShowingSnapPointDetectionRadius");
				public static readonly XName SnapPointDetectionRadius = XName.Get("SnapPointDetectionRadius");
				public static readonly XName SnapDistance = XName.Get("SnapDistance");
				public static readonly XName IsCreatingOriginals = XName.Get("IsCreatingOriginals");
				public static readonly XName IsShowingSelectionCenterPoint = XName.Get("IsShowingSelectionCenterPoint");
				public static readonly XName IsPreventingCreateOnMouseDown = XName.Get("IsPreventingCreateOnMouseDown");
				public static readonly XName IsRotatingBackgroundImageInRotateAction = XName.Get("IsRotatingBackgroundImageInRotateAction");

				public static readonly XName IsPatternCollectionTileLayout = XName.Get("IsPatternCollectionTileLayout");

				public static readonly XName IsShowingDetailsColumn = XName.Get("IsShowingDetailsColumn");
				public static readonly XName IsShowingSeamToolColumn = XName.Get("IsShowingSeamToolColumn");
				public static readonly XName IsShowingSeamWidthColumn = XName.Get("IsShowingSeamWidthColumn");
				public static readonly XName IsShowingNotchesColumn = XName.Get("IsShowingNotchesColumn");
				public static readonly XName IsShowingAnchorsColumn = XName.Get("IsShowingAnchorsColumn");
				public static readonly XName IsShowingAlignmentColumn = XName.Get("IsShowingAlignmentColumn");
				public static readonly XName IsShowingRegisterMarkerColumn = XName.Get("IsShowingRegisterMarkerColumn");
				public static readonly XName IsShowingGroupedColumn = XName.Get("IsShowingGroupedColumn");
				public static readonly XName IsShowingPriorityColumn = XName.Get("IsShowingPriorityColumn");
				public static readonly XName IsShowingPerimeterColumn = XName.Get("IsShowingPerimeterColumn");
				public static readonly XName IsShowingPerimeterExcludeColumn = XName.Get("IsShowingPerimeterExcludeColumn");

				public static readonly XName IsCreatingSingleNotchesFreehand = XName.Get("IsCreatingSingleNotchesFreehand");
			}
		}

		/// <summary>
		/// Writes a PatternEditorSettings as an XElement. BuildElement is the only entry point, and
		/// the table below decides which format version's method produces the children.
		/// </summary>
		public static class ElementBuilder
		{
			/// <summary>
			/// Filled once, when ElementBuilder is first used, from the dictionary GetBuilders
			/// returns. Being static readonly, the field is never reassigned, and every call uses
			/// the same table.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<PatternEditorSettings> Builders
				= new AtomicElementBuilderDictionary<PatternEditorSettings>(GetBuilders());

			/// <summary>
			/// Each key is a format version and each value is a method that takes the settings and
			/// returns child elements. Version 1 is the only key and is bound to Build0001. Only
			/// the Builders initializer calls this, so the dictionary is created once.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<PatternEditorSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<PatternEditorSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			/// <summary>
			/// All version handling, including a version number absent from the table, is left to
			/// AtomicBuilder.BuildElement. This method only supplies the table along with the
			/// element name, the settings and the requested version.
			/// </summary>
			public static XElement BuildElement(XName name, PatternEditorSettings data, int version)
			{
				return AtomicBuilder.BuildElement(Builders, name, data, version);
			}

			/// <summary>
			/// Produces the version-1 children by handing the settings to
			/// AtomicBuilder.BuildPropertyElements with version 1 and a null third argument. The
			/// literal 1 is the same number as this method's key in GetBuilders, so the two have to
			/// stay in step.
			/// </summary>
			private static IEnumerable<XElement> Build0001(PatternEditorSettings data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1, null);
			}
		}

		/// <summary>
		/// Reads a PatternEditorSettings back from an XElement. It uses a version-keyed table of
		/// the same shape as ElementBuilder's, with reader methods in place of writers.
		/// </summary>
		public static class ObjectBuilder
		{
			/// <summary>
			/// Built once, at the first use of ObjectBuilder, and shared by all calls. It is a
			/// separate table from ElementBuilder's, so a version added to one is not known to the
			/// other.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<PatternEditorSettings> Builders
				= new AtomicObjectBuilderDictionary<PatternEditorSettings>(GetBuilders());

			/// <summary>
			/// Maps version 1, the only key, to Build0001. That method takes the element and the
			/// error record and returns the settings object.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<PatternEditorSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<PatternEditorSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			/// <summary>
			/// Passes the table, the element, the requested version and the error record to
			/// AtomicReader.BuildObject, which chooses the reader method. How a missing or unknown
			/// version is handled is decided in that helper.
			/// </summary>
			public static PatternEditorSettings BuildObject
			(
				XElement element,
				int version,
				Func<PatternEditorSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord
			)
			{
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			/// <summary>
			/// Reads the version-1 layout by calling the generic AtomicReader.BuildObject overload
			/// with version 1, the error record and a null last argument. This matches the version
			/// and null that ElementBuilder.Build0001 passes when writing.
			/// </summary>
			private static PatternEditorSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<PatternEditorSettings>(element, 1, errorRecord, null);
			}
		}
	}
}
