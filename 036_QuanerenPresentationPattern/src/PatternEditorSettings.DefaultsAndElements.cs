namespace Quaneren.Presentation.Pattern
{
	#region Using Statements
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Xml.Linq;
	using Quaneren.Core;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Plotting;
	using Quaneren.Core.Serialization;
	using Quaneren.Presentation.Core.Data;
	using Quaneren.Presentation.Pattern.Tools.Actions;
	using Quaneren.Presentation.Pattern.Tools.Coordinates;
	using Quaneren.Presentation.Pattern.Tools.Creating;
	using Quaneren.Presentation.Pattern.Tools.Editing;
	using Quaneren.Presentation.Pattern.Tools.Guides;
	using Quaneren.Presentation.Pattern.Tools.Optimizing;
	using Quaneren.Presentation.Pattern.Tools.Replacing;
	using Quaneren.Presentation.Pattern.Tools.Selectors;
	using Point = System.Windows.Point;
	#endregion

	/// <summary>
	///  Stores editor level settings for the <see cref="PatternEditor"/>.
	/// </summary>
	public partial class PatternEditorSettings :
		SettingsBase,
		IEditorSettings
	{
		#region Constants and Fields

		/// <summary>
		/// The default is (0, 0).
		/// </summary>
		public static readonly Point WindowLocationDefault = new Point();

#if PATTERN_EDITOR_SETTINGS_BY_NAME // the other version's initializers; the static constructor (PatternEditorSettings.StaticConstruction.cs) builds the elements
		public static readonly AtomicElement<Point> WindowLocationElement =
			new AtomicElement<Point>(
				name: "LocationOfWindow",
				defaultValueProvider: () => WindowLocationDefault,
				valueToStringConverter: v => v.X.ToXmlString() + ", " + v.Y.ToXmlString(),
				stringToValueConverter: v =>
				{
					// The text is split on ',' into X then Y, in the same order the writer emits
					// them. The space after the comma is left on Y. Int32.Parse accepts
					// surrounding whitespace, so " 20" still reads as 20.
					var coordinates = v.Split(',');
					return
						new Point(
							x: Int32.Parse(coordinates[index: 0]),
							y: Int32.Parse(coordinates[index: 1]));
				});
#else
		public static readonly AtomicElement<Point> WindowLocationElement;
#endif

		/// <summary>
		/// Size.Empty, not a zero size, stands for "no saved size". Its width and height are
		/// negative infinity.
		/// </summary>
		public static readonly Size WindowSizeDefault = Size.Empty;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<Size> WindowSizeElement =
			new AtomicElement<Size>(
				name: "WindowSizeInPixels",
				defaultValueProvider: () => WindowSizeDefault,
				valueToStringConverter: v => v.Width.ToXmlString() + ", " + v.Height.ToXmlString(),
				stringToValueConverter: v =>
				{
					// Width comes first and height second, mirroring the writer. Each part is
					// parsed as an integer.
					var size = v.Split(',');
					return new Size(
						width: Int32.Parse(size[index: 0]),
						height: Int32.Parse(size[index: 1]));
				});
#else
		public static readonly AtomicElement<Size> WindowSizeElement;
#endif

		/// <summary>
		/// Left at false, so the window starts unmaximized until a saved value says otherwise.
		/// </summary>
		public static readonly bool IsWindowMaximizedDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsWindowMaximizedElement =
			new AtomicElement<bool>(
				name: "IsWindowMaximized",
				defaultValueProvider: () => IsWindowMaximizedDefault);
#else
		public static readonly AtomicElement<bool> IsWindowMaximizedElement;
#endif

		/// <summary>
		/// Loaded and saved as one comma-separated line. The description is quoted so that it may
		/// contain commas.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ToolReference>
			DefaultPlottingToolReferenceElement =
				new AtomicElement<ToolReference>(
					name: "DefaultPlottingToolReference",
					defaultValueProvider: () => DefaultPlottingToolReference,
					valueToStringConverter:
						toolRef => toolRef.ContourColor + ", " + toolRef.MarkColor + ", " +
								   toolRef.StitchSize + ", " + toolRef.NotchSize + ", " +
								   toolRef.MarkSize + ", " + toolRef.NotchType + ", " +
								   toolRef.StitchType + ", " + toolRef.StitchDensity + ", " +
								   toolRef.AuxiliaryFlags + ", " + toolRef.MachineSpeed + ", '" +
                                   toolRef.Description.Replace(oldValue: "'", newValue: "&apos;") + "'",
					stringToValueConverter: value =>
					{
                        // The description is written last and wrapped in single quotes, so the
                        // first quote in the stored text marks where the fixed fields end. Quotes
                        // inside the description are written as &apos;, so they cannot be taken
                        // for that opening quote.
                        int firstDescriptionQuoteIndex = value.IndexOf(value: '\'');

                        // Because 'Description' is saved as a string it can contain any number of 
                        // ',' characters, so only the part before its opening quote is split.
                        var properties = value.Remove(startIndex: firstDescriptionQuoteIndex)
                                                 .Split(',');
                        // The substring keeps everything between the opening and the closing
                        // quote, and &apos; is turned back into a quote only here, after the
                        // split, so an escaped quote never affects where the fields end.
                        var description = value.Substring(startIndex: firstDescriptionQuoteIndex + 1).TrimEnd('\'')
                                                 .Replace(oldValue: "&apos;", newValue: "'");

                        // Fields are read by position, in the same order the writer above emits
                        // them: contour color, mark color, stitch size, notch size, mark size,
                        // notch type, stitch type, stitch density, auxiliary flags, machine speed.
                        // Reordering either side breaks every saved value. Notch and stitch types
                        // are read back as their integer values.
                        return new ToolReference(
							contourColorIndex: Int32.Parse(properties[index: 0]),
							markColorIndex: Int32.Parse(properties[index: 1]),
							stitchSize:  Single.Parse(properties[index: 2]),
							notchSize: Single.Parse(properties[index: 3]),
							markSize: Single.Parse(properties[index: 4]),
							notchType: (MachineNotchType) Int32.Parse(properties[index: 5]),
							stitchType: (MachineStitchType) Int32.Parse(properties[index: 6]),
							stitchDensity: Single.Parse(properties[index: 7]),
							auxiliaryFlags: Int32.Parse(properties[index: 8]),
							machineSpeed: Int32.Parse(properties[index: 9]),
							description: description);
					});
#else
		public static readonly AtomicElement<ToolReference> DefaultPlottingToolReferenceElement;
#endif

        /// <summary>
        /// The selector tool settings.
        /// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
        public static readonly AtomicElement<SelectorToolSettings> SelectorToolSettingsElement =
			new AtomicElement<SelectorToolSettings>(
				name: "SelectorTool",
				defaultValueProvider: () => SelectorToolSettingsDefault);
#else
        public static readonly AtomicElement<SelectorToolSettings> SelectorToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<PointCreationToolSettings>
			PointCreationToolSettingsElement =
				new AtomicElement<PointCreationToolSettings>(
					name: "PointCreationTool",
					defaultValueProvider: () => PointCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<PointCreationToolSettings> PointCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ArcCreationToolSettings>
			ArcCreationToolSettingsElement =
				new AtomicElement<ArcCreationToolSettings>(
					name: "ArcCreationTool",
					defaultValueProvider: () => ArcCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<ArcCreationToolSettings> ArcCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
        public static readonly AtomicElement<ArcSweepCreationToolSettings>
            ArcSweepCreationToolSettingsElement =
                new AtomicElement<ArcSweepCreationToolSettings>(
                    name: "ArcSweepCreationTool",
                    defaultValueProvider: () => ArcSweepCreationToolSettingsDefault);
#else
        public static readonly AtomicElement<ArcSweepCreationToolSettings> ArcSweepCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
        public static readonly AtomicElement<BezierCreationToolSettings>
			BezierCreationToolSettingsElement =
				new AtomicElement<BezierCreationToolSettings>(
					name: "BezierCreationTool",
					defaultValueProvider: () => BezierCreationToolSettingsDefault);
#else
        public static readonly AtomicElement<BezierCreationToolSettings> BezierCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<CircleCreationToolSettings>
			CircleCreationToolSettingsElement =
				new AtomicElement<CircleCreationToolSettings>(
					name: "CircleCreationTool",
					defaultValueProvider: () => CircleCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<CircleCreationToolSettings> CircleCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<EllipseCreationToolSettings>
			EllipseCreationToolSettingsElement =
				new AtomicElement<EllipseCreationToolSettings>(
					name: "EllipseCreationTool",
					defaultValueProvider: () => EllipseCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<EllipseCreationToolSettings> EllipseCreationToolSettingsElement;
#endif
		
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<LineCreationToolSettings>
			LineCreationToolSettingsElement =
				new AtomicElement<LineCreationToolSettings>(
					name: "LineCreationTool",
					defaultValueProvider: () => LineCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<LineCreationToolSettings> LineCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<PolyCreationToolSettings>
			PolyCreationToolSettingsElement =
				new AtomicElement<PolyCreationToolSettings>(
					name: "PolylineCreationTool",
					defaultValueProvider: () => PolyCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<PolyCreationToolSettings> PolyCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<SplineCreationToolSettings>
			SplineCreationToolSettingsElement =
				new AtomicElement<SplineCreationToolSettings>(
					name: "SplineCreationTool",
					defaultValueProvider: () => SplineCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<SplineCreationToolSettings> SplineCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<RectangleCreationToolSettings>
			RectangleCreationToolSettingsElement =
				new AtomicElement<RectangleCreationToolSettings>(
					name: "RectangleCreationTool",
					defaultValueProvider: () => RectangleCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<RectangleCreationToolSettings> RectangleCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<PolygonCreationToolSettings>
			PolygonCreationToolSettingsElement =
				new AtomicElement<PolygonCreationToolSettings>(
					name: "PolygonCreationTool",
					defaultValueProvider: () => PolygonCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<PolygonCreationToolSettings> PolygonCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<TriangleCreationToolSettings>
			TriangleCreationToolSettingsElement =
				new AtomicElement<TriangleCreationToolSettings>(
					name: "TriangleCreationTool",
					defaultValueProvider: () => TriangleCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<TriangleCreationToolSettings> TriangleCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<TextCreationToolSettings>
			TextCreationToolSettingsElement =
				new AtomicElement<TextCreationToolSettings>(
					name: "TextCreationTool",
					defaultValueProvider: () => TextCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<TextCreationToolSettings> TextCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<BarcodeCreationToolSettings>
			BarcodeCreationToolSettingsElement =
				new AtomicElement<BarcodeCreationToolSettings>(
					name: "BarcodeCreationTool",
					defaultValueProvider: () => BarcodeCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<BarcodeCreationToolSettings> BarcodeCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<NotchCreationToolSettings>
			NotchCreationToolSettingsElement =
				new AtomicElement<NotchCreationToolSettings>(
					name: "NotchCreationTool",
					defaultValueProvider: () => NotchCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<NotchCreationToolSettings> NotchCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<EvenlySpacedNotchCreationToolSettings>
			EvenlySpacedNotchCreationToolSettingsElement =
				new AtomicElement<EvenlySpacedNotchCreationToolSettings>(
					name: "EvenlySpacedNotchCreationTool",
					defaultValueProvider: () => EvenlySpacedNotchCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<EvenlySpacedNotchCreationToolSettings> EvenlySpacedNotchCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<AnchorCreationToolSettings>
			AnchorCreationToolSettingsElement =
				new AtomicElement<AnchorCreationToolSettings>(
					name: "AnchorCreationTool",
					defaultValueProvider: () => AnchorCreationToolSettingsDefault);
#else
		public static readonly AtomicElement<AnchorCreationToolSettings> AnchorCreationToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<OriginToolSettings> OriginToolSettingsElement =
			new AtomicElement<OriginToolSettings>(
				name: "OriginTool",
				defaultValueProvider: () => OriginToolSettingsDefault);
#else
		public static readonly AtomicElement<OriginToolSettings> OriginToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<BreakToolSettings> BreakToolSettingsElement =
			new AtomicElement<BreakToolSettings>(
				name: "BreakTool",
				defaultValueProvider: () => BreakToolSettingsDefault);
#else
		public static readonly AtomicElement<BreakToolSettings> BreakToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<BreakAtCornersToolSettings>
			BreakAtCornersToolSettingsElement =
				new AtomicElement<BreakAtCornersToolSettings>(
					name: "BreakAtCornersTool",
					defaultValueProvider: () => BreakAtCornersToolSettingsDefault);
#else
		public static readonly AtomicElement<BreakAtCornersToolSettings> BreakAtCornersToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<AddRemovePointsToolSettings>
			AddRemovePointsToolSettingsElement =
				new AtomicElement<AddRemovePointsToolSettings>(
					name: "AddRemovePointsTool",
					defaultValueProvider: () => AddRemovePointsToolSettingsDefault);
#else
		public static readonly AtomicElement<AddRemovePointsToolSettings> AddRemovePointsToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<PointAtDistanceToolSettings>
			PointAtDistanceSettingsElement =
				new AtomicElement<PointAtDistanceToolSettings>(
					name: "PointAtDistanceTool",
					defaultValueProvider: () => PointAtDistanceSettingsDefault);
#else
		public static readonly AtomicElement<PointAtDistanceToolSettings> PointAtDistanceSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<AlignToolSettings> AlignToolSettingsElement =
			new AtomicElement<AlignToolSettings>(
				name: "AlignTool",
				defaultValueProvider: () => AlignToolSettingsDefault);
#else
		public static readonly AtomicElement<AlignToolSettings> AlignToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<AlignParallelToolSettings>
			AlignParallelToolSettingsElement =
				new AtomicElement<AlignParallelToolSettings>(
					name: "AlignParallelTool",
					defaultValueProvider: () => AlignParallelToolSettingsDefault);
#else
		public static readonly AtomicElement<AlignParallelToolSettings> AlignParallelToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<LengthToolSettings> LengthToolSettingsElement =
			new AtomicElement<LengthToolSettings>(
				name: "LengthTool",
				defaultValueProvider: () => LengthToolSettingsDefault);
#else
		public static readonly AtomicElement<LengthToolSettings> LengthToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ExtendTrimToolSettings>
			ExtendTrimToolSettingsElement =
				new AtomicElement<ExtendTrimToolSettings>(
					name: "ExtendTrimTool",
					defaultValueProvider: () => ExtendTrimToolSettingsDefault);
#else
		public static readonly AtomicElement<ExtendTrimToolSettings> ExtendTrimToolSettingsElement;
#endif

		/// <summary>
		/// The extend trim tool settings associated with the original extend trim tool.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings>
			ExtendTrimLegacyToolSettingsElement =
				new AtomicElement<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings>(
					name: "ExtendTrimLegacyTool",
					defaultValueProvider: () => ExtendTrimLegacyToolSettingsDefault);
#else
		public static readonly AtomicElement<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings> ExtendTrimLegacyToolSettingsElement;
#endif

		/// <summary>
		/// Chooses between the two extend-trim tools. The legacy tool's settings are kept under
		/// their own element.
		/// </summary>
		public static readonly bool UseAdvancedExtendTrimToolDefault;

		/// <summary>
		/// Whether or not to show the advanced extend trim tool with additional options.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> UseAdvancedExtendTrimToolElement =
			new AtomicElement<bool>(
				name: "UseAdvancedExtendTrimTool",
				defaultValueProvider: () => UseAdvancedExtendTrimToolDefault);
#else
		public static readonly AtomicElement<bool> UseAdvancedExtendTrimToolElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<MirrorToolSettings> MirrorToolSettingsElement =
			new AtomicElement<MirrorToolSettings>(
				name: "MirrorTool",
				defaultValueProvider: () => MirrorToolSettingsDefault);
#else
		public static readonly AtomicElement<MirrorToolSettings> MirrorToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<CombineEntitiesSettings>
			CombineToolSettingsElement =
				new AtomicElement<CombineEntitiesSettings>(
					name: "CombineTool",
					defaultValueProvider: () => CombineToolSettingsDefault);
#else
		public static readonly AtomicElement<CombineEntitiesSettings> CombineToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<MergeToolSettings> MergeToolSettingsElement =
			new AtomicElement<MergeToolSettings>(
				name: "MergeTool",
				defaultValueProvider: () => MergeToolSettingsDefault);
#else
		public static readonly AtomicElement<MergeToolSettings> MergeToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<MoveToolSettings> MoveToolSettingsElement =
			new AtomicElement<MoveToolSettings>(
				name: "MoveTool",
				defaultValueProvider: () => MoveToolSettingsDefault);
#else
		public static readonly AtomicElement<MoveToolSettings> MoveToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
        public static readonly AtomicElement<RotateToolSettings> RotateToolSettingsElement =
			new AtomicElement<RotateToolSettings>(
				name: "RotateTool",
				defaultValueProvider: () => RotateToolSettingsDefault);
#else
        public static readonly AtomicElement<RotateToolSettings> RotateToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ScaleToolSettings> ScaleToolSettingsElement =
			new AtomicElement<ScaleToolSettings>(
				name: "ScaleTool",
				defaultValueProvider: () => ScaleToolSettingsDefault);
#else
		public static readonly AtomicElement<ScaleToolSettings> ScaleToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ThinToolSettings> ThinToolSettingsElement =
			new AtomicElement<ThinToolSettings>(
				name: "ThinTool",
				defaultValueProvider: () => ThinToolSettingsDefault);
#else
		public static readonly AtomicElement<ThinToolSettings> ThinToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<CircleToPointToolSettings>
			CircleToPointToolSettingsElement =
				new AtomicElement<CircleToPointToolSettings>(
					name: "CircleToPointTool",
					defaultValueProvider: () => CircleToPointToolSettingsDefault);
#else
		public static readonly AtomicElement<CircleToPointToolSettings> CircleToPointToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<DuplicateArrayToolSettings>
			DuplicateArrayToolSettingsElement =
				new AtomicElement<DuplicateArrayToolSettings>(
					name: "DuplicateArrayTool",
					defaultValueProvider: () => DuplicateArrayToolSettingsDefault);
#else
		public static readonly AtomicElement<DuplicateArrayToolSettings> DuplicateArrayToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<DuplicateDeltaToolSettings>
			DuplicateDeltaToolSettingsElement =
				new AtomicElement<DuplicateDeltaToolSettings>(
					name: "DuplicateDeltaTool",
					defaultValueProvider: () => DuplicateDeltaToolSettingsDefault);
#else
		public static readonly AtomicElement<DuplicateDeltaToolSettings> DuplicateDeltaToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<DuplicateOffsetToolSettings>
			DuplicateOffsetToolSettingsElement =
				new AtomicElement<DuplicateOffsetToolSettings>(
					name: "DuplicateOffsetTool",
					defaultValueProvider: () => DuplicateOffsetToolSettingsDefault);
#else
		public static readonly AtomicElement<DuplicateOffsetToolSettings> DuplicateOffsetToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<DuplicatePolarArrayToolSettings>
			DuplicatePolarArrayToolSettingsElement =
				new AtomicElement<DuplicatePolarArrayToolSettings>(
					name: "DuplicatePolarArrayTool",
					defaultValueProvider: () => DuplicatePolarArrayToolSettingsDefault);
#else
		public static readonly AtomicElement<DuplicatePolarArrayToolSettings> DuplicatePolarArrayToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ConvertToSplineToolSettings>
			ConvertToSplineToolSettingsElement =
				new AtomicElement<ConvertToSplineToolSettings>(
					name: "ConvertToSplineTool",
					defaultValueProvider: () => ConvertToSplineToolSettingsDefault);
#else
		public static readonly AtomicElement<ConvertToSplineToolSettings> ConvertToSplineToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ArcFitToolSettings> ArcFitToolSettingsElement =
			new AtomicElement<ArcFitToolSettings>(
				name: "ArcFitTool",
				defaultValueProvider: () => ArcFitToolSettingsDefault);
#else
		public static readonly AtomicElement<ArcFitToolSettings> ArcFitToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ArcOffsetToolSettings> ArcOffsetToolSettingsElement =
			new AtomicElement<ArcOffsetToolSettings>(
				name: "ArcOffsetTool",
				defaultValueProvider: () => ArcOffsetToolSettingsDefault);
#else
		public static readonly AtomicElement<ArcOffsetToolSettings> ArcOffsetToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ConvertToBezierToolSettings>
			ConvertToBezierToolSettingsElement =
				new AtomicElement<ConvertToBezierToolSettings>(
					name: "ConvertToBezierTool",
					defaultValueProvider: () => ConvertToBezierToolSettingsDefault);
#else
		public static readonly AtomicElement<ConvertToBezierToolSettings> ConvertToBezierToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<BezierFitToolSettings> BezierFitToolSettingsElement =
			new AtomicElement<BezierFitToolSettings>(
				name: "BezierFitTool",
				defaultValueProvider: () => BezierFitToolSettingsDefault);
#else
		public static readonly AtomicElement<BezierFitToolSettings> BezierFitToolSettingsElement;
#endif

		/// <summary>
		/// Only Radius is saved, as the single whole value. Any other member of
		/// ArcFilletToolSettings is left at its initializer value on load.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ArcFilletToolSettings> ArcFilletToolSettingsElement =
			new AtomicElement<ArcFilletToolSettings>(
				name: "ArcFilletTool",
				defaultValueProvider: () => ArcFilletToolSettingsDefault,
                valueToStringConverter: 
                    settings => settings.Radius.ToXmlString(),
                stringToValueConverter: value =>
					new ArcFilletToolSettings
					{
						Radius = Double.Parse(value),
					});
#else
		public static readonly AtomicElement<ArcFilletToolSettings> ArcFilletToolSettingsElement;
#endif

		/// <summary>
		/// Only Radius is saved. Other BezierFilletToolSettings members keep their initializer
		/// values on load.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<BezierFilletToolSettings>
			BezierFilletToolSettingsElement =
				new AtomicElement<BezierFilletToolSettings>(
					name: "BezierFilletTool",
					defaultValueProvider: () => BezierFilletToolSettingsDefault,
                    valueToStringConverter:
                        settings => settings.Radius.ToXmlString(),
                    stringToValueConverter: value =>
						new BezierFilletToolSettings
						{
							Radius = Double.Parse(value),
						});
#else
		public static readonly AtomicElement<BezierFilletToolSettings> BezierFilletToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<AngleGuideToolSettings> AngleGuideToolSettingsElement =
			new AtomicElement<AngleGuideToolSettings>(
				name: "AngleGuideTool",
				defaultValueProvider: () => AngleGuideToolSettingsDefault);
#else
		public static readonly AtomicElement<AngleGuideToolSettings> AngleGuideToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<DistanceGuideToolSettings>
			DistanceGuideToolSettingsElement =
				new AtomicElement<DistanceGuideToolSettings>(
					name: "DistanceGuideTool",
					defaultValueProvider: () => DistanceGuideToolSettingsDefault);
#else
		public static readonly AtomicElement<DistanceGuideToolSettings> DistanceGuideToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<TangentGuideToolSettings>
			TangentGuideToolSettingsElement =
				new AtomicElement<TangentGuideToolSettings>(
					name: "TangentGuideTool",
					defaultValueProvider: () => TangentGuideToolSettingsDefault);
#else
		public static readonly AtomicElement<TangentGuideToolSettings> TangentGuideToolSettingsElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<PlotPriorityToolSettings>
			PlotPriorityToolSettingsElement =
				new AtomicElement<PlotPriorityToolSettings>(
					name: "PlotPriorityTool",
					defaultValueProvider: () => PlotPriorityToolSettingsDefault);
#else
		public static readonly AtomicElement<PlotPriorityToolSettings> PlotPriorityToolSettingsElement;
#endif

		/// <summary>
		/// Left at false.
		/// </summary>
		public static readonly bool IsShowingGeometryPointSelectionPreviewDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingGeometryPointSelectionPreviewElement =
			new AtomicElement<bool>(
				name: "IsShowingGeometryPointSelectionPreview",
				defaultValueProvider: () => IsShowingGeometryPointSelectionPreviewDefault);
#else
		public static readonly AtomicElement<bool> IsShowingGeometryPointSelectionPreviewElement;
#endif

		/// <summary>
		/// Opacity here uses a 0 to 255 scale, not 0 to 1.
		/// </summary>
		public static readonly double MinimumBackgroundPhotoOpacity = 0;

		public static readonly double MaximumBackgroundPhotoOpacity = 255;

		/// <summary>
		/// Halfway along the 0 to 255 scale, giving 127.5, which is not a whole number.
		/// </summary>
		public static readonly double BackgroundPhotoOpacityDefault = 255 / 2.0;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> BackgroundPhotoOpacityElement =
			new AtomicElement<double>(
				name: "BackgroundPhotoOpacity",
				defaultValueProvider: () => BackgroundPhotoOpacityDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> BackgroundPhotoOpacityElement;
#endif

		/// <summary>
		/// The range is 2 to 4, and the default of 2 is at its lower edge.
		/// </summary>
		public static readonly float MinimumElementHighlightSize = 2;

		public static readonly float MaximumElementHighlightSize = 4;

		public static readonly float ElementHighlightSizeDefault = 2;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<float> ElementHighlightSizeElement =
			new AtomicElement<float>(
				name: "ElementHighlightSize",
				defaultValueProvider: () => ElementHighlightSizeDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Single.Parse);
#else
		public static readonly AtomicElement<float> ElementHighlightSizeElement;
#endif

		/// <summary>
		/// These limits apply to both perimeter dash lengths below.
		/// </summary>
		public static readonly float MinimumStrokeDashSize = .2f;

		public static readonly float MaximumStrokeDashSize = 20;

		/// <summary>
		/// Equal dash lengths, 6 and 6, give an even on/off pattern.
		/// </summary>
		public static readonly float PerimeterStrokeDash1Default = 6;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<float> PerimeterStrokeDash1Element =
			new AtomicElement<float>(
				name: "PerimeterStrokeDash1",
				defaultValueProvider: () => PerimeterStrokeDash1Default,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Single.Parse);
#else
		public static readonly AtomicElement<float> PerimeterStrokeDash1Element;
#endif

		public static readonly float PerimeterStrokeDash2Default = 6;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<float> PerimeterStrokeDash2Element =
			new AtomicElement<float>(
				name: "PerimeterStrokeDash2",
				defaultValueProvider: () => PerimeterStrokeDash2Default,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Single.Parse);
#else
		public static readonly AtomicElement<float> PerimeterStrokeDash2Element;
#endif
		
		/// <summary>
		/// Left at false.
		/// </summary>
		public static readonly bool NewPatternRemoveEntitiesDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> NewPatternRemoveEntitiesElement =
			new AtomicElement<bool>(
				name: "NewPatternRemoveEntities",
				defaultValueProvider: () => NewPatternRemoveEntitiesDefault);
#else
		public static readonly AtomicElement<bool> NewPatternRemoveEntitiesElement;
#endif

		/// <summary>
		/// SeamStyle is stored through the element's default conversion, since no converter is
		/// given here.
		/// </summary>
		public static readonly SeamStyle SeamStyleDefault = SeamStyle.Extend;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<SeamStyle> SeamStyleElement =
			new AtomicElement<SeamStyle>(
				name: "SeamStyle",
				defaultValueProvider: () => SeamStyleDefault);
#else
		public static readonly AtomicElement<SeamStyle> SeamStyleElement;
#endif

		/// <summary>
		/// The range is 0 to 1000 milliseconds, and the default is 50. The stored name ends in
		/// "IsMilliseconds", and changing that name orphans saved values.
		/// </summary>
		public static readonly double MinimumAllowedDurationCreatingIntersectionSnapPoints = 0;

		public static readonly double MaximumAllowedDurationCreatingIntersectionSnapPoints =
			1000;

		public static readonly double AllowedDurationCreatingIntersectionSnapPointsDefault =
			50;

		/// <summary>
		/// The element name must stay as written, because it is the key saved values are found
		/// under.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> AllowedDurationCreatingIntersectionSnapPointsElement =
			new AtomicElement<double>(
				name: "AllowedDurationCreatingIntersectionSnapPointsIsMilliseconds",
				defaultValueProvider: () => AllowedDurationCreatingIntersectionSnapPointsDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> AllowedDurationCreatingIntersectionSnapPointsElement;
#endif

		public static readonly bool IsCreatingSnapPointsFromElementIntersectionsDefault;

		/// <summary>
		/// The stored name adds "OnMouseMove" to the member name. Keep it as is to match saved
		/// files.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsCreatingSnapPointsFromElementIntersectionsElement =
			new AtomicElement<bool>(
				name: "IsCreatingSnapPointsFromElementIntersectionsOnMouseMove",
				defaultValueProvider: () =>
					IsCreatingSnapPointsFromElementIntersectionsDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingSnapPointsFromElementIntersectionsElement;
#endif

		public static readonly bool IsCreatingSnapPointsFromGuideIntersectionsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsCreatingSnapPointsFromGuideIntersectionsElement =
			new AtomicElement<bool>(
				name: "IsCreatingSnapPointsFromGuideIntersections",
				defaultValueProvider: () =>
					IsCreatingSnapPointsFromGuideIntersectionsDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingSnapPointsFromGuideIntersectionsElement;
#endif

		public static readonly bool IsCreatingTangentSnapPointsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsCreatingTangentSnapPointsElement =
			new AtomicElement<bool>(
				name: "IsCreatingTangentSnapPoints",
				defaultValueProvider: () => IsCreatingTangentSnapPointsDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingTangentSnapPointsElement;
#endif

		public static readonly bool IsCreatingTangentSnapPointsOnDistanceGuidesDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool>
			IsCreatingTangentSnapPointsOnDistanceGuidesElement =
				new AtomicElement<bool>(
					name: "IsCreatingTangentSnapPointsOnDistanceGuides",
					defaultValueProvider: () =>
						IsCreatingTangentSnapPointsOnDistanceGuidesDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingTangentSnapPointsOnDistanceGuidesElement;
#endif

		public static readonly bool IsCreatingPerpendicularSnapPointsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool>
			IsCreatingPerpendicularSnapPointsElement =
				new AtomicElement<bool>(
					name: "IsCreatingPerpendicularSnapPoints",
					defaultValueProvider: () =>
						IsCreatingPerpendicularSnapPointsDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingPerpendicularSnapPointsElement;
#endif

		public static readonly bool IsCreatingPerpendicularSnapPointsOnGuidesDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool>
			IsCreatingPerpendicularSnapPointsOnGuidesElement =
				new AtomicElement<bool>(
					name: "IsCreatingPerpendicularSnapPointsOnGuides",
					defaultValueProvider: () =>
						IsCreatingPerpendicularSnapPointsOnGuidesDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingPerpendicularSnapPointsOnGuidesElement;
#endif

		/// <summary>
		/// One of the few boolean defaults set to true. Most others are left at false.
		/// </summary>
		public static readonly bool IsAllowingSnappingToGuideCenterDefault = true;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsAllowingSnappingToGuideCenterElement =
			new AtomicElement<bool>(
				name: "IsAllowingSnappingToGuideCenter",
				defaultValueProvider: () => IsAllowingSnappingToGuideCenterDefault);
#else
		public static readonly AtomicElement<bool> IsAllowingSnappingToGuideCenterElement;
#endif

		public static readonly bool IsAllowingSnappingToGuideLinesDefault = true;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsAllowingSnappingToGuideLinesElement =
			new AtomicElement<bool>(
				name: "IsAllowingSnappingToGuideLines",
				defaultValueProvider: () => IsAllowingSnappingToGuideLinesDefault);
#else
		public static readonly AtomicElement<bool> IsAllowingSnappingToGuideLinesElement;
#endif

		/// <summary>
		/// The grid is hidden by default, and so are its labels, snapping and backdrop below.
		/// </summary>
		public static readonly bool IsShowingGridDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingGridElement =
			new AtomicElement<bool>(
				name: "IsShowingGrid",
				defaultValueProvider: () => IsShowingGridDefault);
#else
		public static readonly AtomicElement<bool> IsShowingGridElement;
#endif

		public static readonly bool IsShowingGridLabelsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingGridLabelsElement =
			new AtomicElement<bool>(
				name: "IsShowingGridLabels",
				defaultValueProvider: () => IsShowingGridLabelsDefault);
#else
		public static readonly AtomicElement<bool> IsShowingGridLabelsElement;
#endif

		public static readonly bool IsSnappingToGridDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsSnappingToGridElement =
			new AtomicElement<bool>(
				name: "IsSnappingToGrid",
				defaultValueProvider: () => IsSnappingToGridDefault);
#else
		public static readonly AtomicElement<bool> IsSnappingToGridElement;
#endif

		public static readonly bool IsHidingCentermarkWithGridDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsHidingCentermarkWithGridElement =
			new AtomicElement<bool>(
				name: "IsHidingCentermarkWithGrid",
				defaultValueProvider: () => IsHidingCentermarkWithGridDefault);
#else
		public static readonly AtomicElement<bool> IsHidingCentermarkWithGridElement;
#endif

		public static readonly GridScalingFormulaType GridScalingModeDefault =
			GridScalingFormulaType.NormalizedIntervals;

		/// <summary>
		/// Stored by enum name rather than number, so renaming a GridScalingFormulaType member
		/// makes saved values throw on Enum.Parse.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<GridScalingFormulaType> GridScalingModeElement =
			new AtomicElement<GridScalingFormulaType>(
				name: "GridScalingMode",
				defaultValueProvider: () => GridScalingModeDefault,
				valueToStringConverter: v => v.ToString(),
				stringToValueConverter: v =>
					(GridScalingFormulaType)Enum.Parse(enumType: typeof(GridScalingFormulaType), value: v));
#else
		public static readonly AtomicElement<GridScalingFormulaType> GridScalingModeElement;
#endif

		/// <summary>
		/// Works together with IsGridCellSpacingMinimum below.
		/// </summary>
		public static readonly double GridCellSpacingDefault = 0.2;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> GridCellSpacingElement =
			new AtomicElement<double>(
				name: "GridCellSpacing",
				defaultValueProvider: () => GridCellSpacingDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> GridCellSpacingElement;
#endif

		public static readonly bool IsGridCellSpacingMinimumDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsGridCellSpacingMinimumElement =
			new AtomicElement<bool>(
				name: "IsGridCellSpacingMinimum",
				defaultValueProvider: () => IsGridCellSpacingMinimumDefault);
#else
		public static readonly AtomicElement<bool> IsGridCellSpacingMinimumElement;
#endif

		/// <summary>
		/// Together with MaximumGridDensity this gives a 1 to 12 range. That range differs from the
		/// -12 to 9 keys of GridCellDensityMap, so check which one a caller relies on before
		/// changing either.
		/// </summary>
		public static readonly double MinimumGridDensity = 1;

		public static readonly double MaximumGridDensity = 12;

		/// <summary>
		/// Maps each grid density level to a count of cells. Levels 0 to 9 give 5, -1 to -5 give 4,
		/// -6 to -9 give 3, and -10 to -12 give 2. For example, level -7 gives 3. Only keys -12 to
		/// 9 exist, so looking up any other level through the indexer throws KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<int, int> GridCellDensityMap =
			new Dictionary<int, int>
			{
				{ 9, 5 },
				{ 8, 5 },
				{ 7, 5 },
				{ 6, 5 },
				{ 5, 5 },
				{ 4, 5 },
				{ 3, 5 },
				{ 2, 5 },
				{ 1, 5 },
				{ 0, 5 },
				{ -1, 4 },
				{ -2, 4 },
				{ -3, 4 },
				{ -4, 4 },
				{ -5, 4 },
				{ -6, 3 },
				{ -7, 3 },
				{ -8, 3 },
				{ -9, 3 },
				{ -10, 2 },
				{ -11, 2 },
				{ -12, 2 },
			};

		/// <summary>
		/// Level 0 maps to 5 in GridCellDensityMap.
		/// </summary>
		public static readonly int GridDensityDefault = 0;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<int> GridDensityElement =
			new AtomicElement<int>(
				name: "GridDensity",
				defaultValueProvider: () => GridDensityDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Int32.Parse);
#else
		public static readonly AtomicElement<int> GridDensityElement;
#endif

		public static readonly bool IsUsingAlternatingColorsOnGridRowsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsUsingAlternatingColorsOnGridRowsElement =
			new AtomicElement<bool>(
				name: "IsUsingAlternatingColorsOnGridRows",
				defaultValueProvider: () => IsUsingAlternatingColorsOnGridRowsDefault);
#else
		public static readonly AtomicElement<bool> IsUsingAlternatingColorsOnGridRowsElement;
#endif

		public static readonly bool IsUsingAlternatingColorsOnGridColumnsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool>
			IsUsingAlternatingColorsOnGridColumnsElement =
				new AtomicElement<bool>(
					name: "IsUsingAlternatingColorsOnGridColumns",
					defaultValueProvider: () =>
						IsUsingAlternatingColorsOnGridColumnsDefault);
#else
		public static readonly AtomicElement<bool> IsUsingAlternatingColorsOnGridColumnsElement;
#endif

		public static readonly bool IsSwappingAlternatingColorsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsSwappingAlternatingColorsElement =
			new AtomicElement<bool>(
				name: "IsSwappingAlternatingColors",
				defaultValueProvider: () => IsSwappingAlternatingColorsDefault);
#else
		public static readonly AtomicElement<bool> IsSwappingAlternatingColorsElement;
#endif

		public static readonly bool IsUsingGridBackdropDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsUsingGridBackdropElement =
			new AtomicElement<bool>(
				name: "IsUsingGridBackdrop",
				defaultValueProvider: () => IsUsingGridBackdropDefault);
#else
		public static readonly AtomicElement<bool> IsUsingGridBackdropElement;
#endif

		/// <summary>
		/// The same 0 to 255 scale as the background photo opacity.
		/// </summary>
		public static readonly double MinimumGridBackdropOpacity = 0;

		public static readonly double MaximumGridBackdropOpacity = 255;

		/// <summary>
		/// 255 / 2.0 gives 127.5. The 2.0 forces double division, since 255 / 2 would give 127.
		/// </summary>
		public static readonly double GridBackdropOpacityDefault = 255 / 2.0;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> GridBackdropOpacityElement =
			new AtomicElement<double>(
				name: "GridBackdropOpacity",
				defaultValueProvider: () => GridBackdropOpacityDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> GridBackdropOpacityElement;
#endif

		public static readonly string GridFontFamilyNameDefault = "Arial";

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<string> GridFontFamilyNameElement =
			new AtomicElement<string>(
				name: "GridFontFamilyName",
				defaultValueProvider: () => GridFontFamilyNameDefault);
#else
		public static readonly AtomicElement<string> GridFontFamilyNameElement;
#endif

		/// <summary>
		/// The range is 0.2 to 40, and the default of 2 sits inside it.
		/// </summary>
		public static readonly double MinimumGridFontSize = .2;

		public static readonly double MaximumGridFontSize = 40;

		/// <summary>
		/// This default is a float while its minimum and maximum are doubles, so comparing them
		/// widens the float.
		/// </summary>
		public static readonly float GridFontSizeDefault = 2;

		/// <summary>
		/// This element is written with ToString and read with Single.Parse, both
		/// culture-sensitive, unlike the ToXmlString used elsewhere. A comma-decimal culture writes
		/// "2,5" and reads it back the same way only under that same culture.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<float> GridFontSizeElement =
			new AtomicElement<float>(
				name: "GridFontSize",
				defaultValueProvider: () => GridFontSizeDefault,
				valueToStringConverter: v => v.ToString(),
				stringToValueConverter: v => Single.Parse(v));
#else
		public static readonly AtomicElement<float> GridFontSizeElement;
#endif

		/// <summary>
		/// The provider calls GetDefaultColorPresets each time a default is needed.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<List<GridColorPresetSettings>> GridColorPresetsElement =
			new AtomicElement<List<GridColorPresetSettings>>(
				name: "GridColorPresets",
				defaultValueProvider: () => GridColorPresetSettings.GetDefaultColorPresets());
#else
		public static readonly AtomicElement<List<GridColorPresetSettings>> GridColorPresetsElement;
#endif

		/// <summary>
		/// An index into GridColorPresets. It assumes the preset list has at least one entry.
		/// </summary>
		public static readonly int SelectedGridColorPresetDefault = 0;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<int> SelectedGridColorPresetElement =
			new AtomicElement<int>(
				name: "SelectedGridColorPreset",
				defaultValueProvider: () => SelectedGridColorPresetDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Int32.Parse);
#else
		public static readonly AtomicElement<int> SelectedGridColorPresetElement;
#endif

		/// <summary>
		/// The range is 1 to 20, and the default of 5 sits inside it.
		/// </summary>
		public static readonly double MinimumRadialSnappingDelta = 1;

		public static readonly double MaximumRadialSnappingDelta = 20;

		public static readonly double RadialSnappingDeltaDefault = 5;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> RadialSnappingDeltaElement =
			new AtomicElement<double>(
				name: "RadialSnappingDelta",
				defaultValueProvider: () => RadialSnappingDeltaDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> RadialSnappingDeltaElement;
#endif

		/// <summary>
		/// The range is 0 to 30, so the divisor may be 0. Any code dividing by it must handle that
		/// case itself.
		/// </summary>
		public static readonly double MinimumRadialSnappingMultiplierDivisor = 0;

		public static readonly double MaximumRadialSnappingMultiplierDivisor = 30;

		public static readonly double RadialSnappingMultiplierDivisorDefault = 15;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> RadialSnappingMultiplierDivisorElement =
			new AtomicElement<double>(
				name: "RadialSnappingMultiplierDivisor",
				defaultValueProvider: () => RadialSnappingMultiplierDivisorDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> RadialSnappingMultiplierDivisorElement;
#endif

		public static readonly bool IsRotationSnappingDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsRotationSnappingElement =
			new AtomicElement<bool>(
				name: "IsRotationSnapping",
				defaultValueProvider: () => IsRotationSnappingDefault);
#else
		public static readonly AtomicElement<bool> IsRotationSnappingElement;
#endif

		/// <summary>
		/// The range is 1 to 20, and the default of 5 sits inside it.
		/// </summary>
		public static readonly double MinimumRotationSnappingDelta = 1;

		public static readonly double MaximumRotationSnappingDelta = 20;

		public static readonly double RotationSnappingDeltaDefault = 5;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> RotationSnappingDeltaElement =
			new AtomicElement<double>(
				name: "RotationSnappingDelta",
				defaultValueProvider: () => RotationSnappingDeltaDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> RotationSnappingDeltaElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ToolReference> LastPointEntityPlottingToolReferenceElement =
			new AtomicElement<ToolReference>(
				name: "LastPointEntityPlottingToolReference",
				defaultValueProvider: () => DefaultPlottingToolReference,
				valueToStringConverter:
					toolRef => toolRef.ContourColor + ", " + toolRef.MarkColor + ", " +
							   toolRef.StitchSize + ", " + toolRef.NotchSize + ", " +
							   toolRef.MarkSize + ", " + toolRef.NotchType + ", " +
							   toolRef.StitchType + ", " + toolRef.StitchDensity + ", " +
							   toolRef.AuxiliaryFlags + ", " + toolRef.MachineSpeed + ", '" +
							   toolRef.Description,
				stringToValueConverter: value =>
				{
					// A blank or whitespace stored value falls back to the shared default tool
					// reference instead of being parsed.
					if (String.IsNullOrWhiteSpace(value: value))
					{
						return DefaultPlottingToolReference;
					}

					// As with the default plotting tool reference, the first single quote ends the
					// comma-separated fields, so the description may itself contain commas. The
					// same applies to the three converters below.
					int firstDescriptionQuoteIndex = value.IndexOf(value: '\'');
					var properties =
						value.Remove(startIndex: firstDescriptionQuoteIndex)
							.Split(',');
					var description =
						value.Substring(startIndex: firstDescriptionQuoteIndex + 1);

					// The fields come back by position in the same order the writer emits them.
					// Keep all four "Last...PlottingToolReference" elements in step with each
					// other and with DefaultPlottingToolReferenceElement.
					return new ToolReference(
						contourColorIndex: Int32.Parse(s: properties[index: 0]),
						markColorIndex: Int32.Parse(s: properties[index: 1]),
						stitchSize: Single.Parse(s: properties[index: 2]),
						notchSize: Single.Parse(s: properties[index: 3]),
						markSize: Single.Parse(s: properties[index: 4]),
						notchType: (MachineNotchType)Int32.Parse(s: properties[index: 5]),
						stitchType: (MachineStitchType)Int32.Parse(s: properties[index: 6]),
						stitchDensity: Single.Parse(s: properties[index: 7]),
						auxiliaryFlags: Int32.Parse(s: properties[index: 8]),
						machineSpeed: Int32.Parse(s: properties[index: 9]),
						description: description);
				});
#else
		public static readonly AtomicElement<ToolReference> LastPointEntityPlottingToolReferenceElement;
#endif

		/// <summary>
		/// The stored name says "Contour" while the member says "Continuous". Renaming either one
		/// changes which saved element is read.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ToolReference> LastContinuousEntityPlottingToolReferenceElement =
			new AtomicElement<ToolReference>(
				name: "LastContourEntityPlottingToolReference",
				defaultValueProvider: () => DefaultPlottingToolReference,
				valueToStringConverter:
					toolRef => toolRef.ContourColor + ", " + toolRef.MarkColor + ", " +
							   toolRef.StitchSize + ", " + toolRef.NotchSize + ", " +
							   toolRef.MarkSize + ", " + toolRef.NotchType + ", " +
							   toolRef.StitchType + ", " + toolRef.StitchDensity + ", " +
							   toolRef.AuxiliaryFlags + ", " + toolRef.MachineSpeed + ", '" +
							   toolRef.Description,
				stringToValueConverter: value =>
				{
					// A blank stored value yields the shared default tool reference.
					if (String.IsNullOrWhiteSpace(value: value))
					{
						return DefaultPlottingToolReference;
					}

					int firstDescriptionQuoteIndex = value.IndexOf(value: '\'');
					var properties =
						value.Remove(startIndex: firstDescriptionQuoteIndex)
							.Split(',');
					var description =
						value.Substring(startIndex: firstDescriptionQuoteIndex + 1);

					return new ToolReference(
						contourColorIndex: Int32.Parse(s: properties[index: 0]),
						markColorIndex: Int32.Parse(s: properties[index: 1]),
						stitchSize: Single.Parse(s: properties[index: 2]),
						notchSize: Single.Parse(s: properties[index: 3]),
						markSize: Single.Parse(s: properties[index: 4]),
						notchType: (MachineNotchType)Int32.Parse(s: properties[index: 5]),
						stitchType: (MachineStitchType)Int32.Parse(s: properties[index: 6]),
						stitchDensity: Single.Parse(s: properties[index: 7]),
						auxiliaryFlags: Int32.Parse(s: properties[index: 8]),
						machineSpeed: Int32.Parse(s: properties[index: 9]),
						description: description);
				});
#else
		public static readonly AtomicElement<ToolReference> LastContinuousEntityPlottingToolReferenceElement;
#endif

		/// <summary>
		/// 'new' hides a member of the same name declared in the base type. Code that reaches this
		/// class through that base type sees the base member, not this one.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly new AtomicElement<ToolReference> LastTextEntityPlottingToolReferenceElement =
			new AtomicElement<ToolReference>(
				name: "LastTextEntityPlottingToolReference",
				defaultValueProvider: () => DefaultPlottingToolReference,
				valueToStringConverter:
					toolRef => toolRef.ContourColor + ", " + toolRef.MarkColor + ", " +
							   toolRef.StitchSize + ", " + toolRef.NotchSize + ", " +
							   toolRef.MarkSize + ", " + toolRef.NotchType + ", " +
							   toolRef.StitchType + ", " + toolRef.StitchDensity + ", " +
							   toolRef.AuxiliaryFlags + ", " + toolRef.MachineSpeed + ", '" +
							   toolRef.Description,
				stringToValueConverter: value =>
				{
					// A blank stored value yields the shared default tool reference.
					if (String.IsNullOrWhiteSpace(value: value))
					{
						return DefaultPlottingToolReference;
					}

					int firstDescriptionQuoteIndex = value.IndexOf(value: '\'');
					var properties =
						value.Remove(startIndex: firstDescriptionQuoteIndex)
							.Split(',');
					var description =
						value.Substring(startIndex: firstDescriptionQuoteIndex + 1);

					return new ToolReference(
						contourColorIndex: Int32.Parse(s: properties[index: 0]),
						markColorIndex: Int32.Parse(s: properties[index: 1]),
						stitchSize: Single.Parse(s: properties[index: 2]),
						notchSize: Single.Parse(s: properties[index: 3]),
						markSize: Single.Parse(s: properties[index: 4]),
						notchType: (MachineNotchType)Int32.Parse(s: properties[index: 5]),
						stitchType: (MachineStitchType)Int32.Parse(s: properties[index: 6]),
						stitchDensity: Single.Parse(s: properties[index: 7]),
						auxiliaryFlags: Int32.Parse(s: properties[index: 8]),
						machineSpeed: Int32.Parse(s: properties[index: 9]),
						description: description);
				});
#else
		public static readonly new AtomicElement<ToolReference> LastTextEntityPlottingToolReferenceElement;
#endif

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ToolReference>
			LastBarcodeEntityPlottingToolReferenceElement =
				new AtomicElement<ToolReference>(
					name: "LastBarcodeEntityPlottingToolReference",
					defaultValueProvider: () => DefaultPlottingToolReference,
					valueToStringConverter:
						toolRef => toolRef.ContourColor + ", " + toolRef.MarkColor + ", " +
								   toolRef.StitchSize + ", " + toolRef.NotchSize + ", " +
								   toolRef.MarkSize + ", " + toolRef.NotchType + ", " +
								   toolRef.StitchType + ", " + toolRef.StitchDensity + ", " +
								   toolRef.AuxiliaryFlags + ", " + toolRef.MachineSpeed + ", '" +
								   toolRef.Description,
					stringToValueConverter: value =>
					{
						// A blank stored value yields the shared default tool reference.
						if (String.IsNullOrWhiteSpace(value: value))
						{
							return DefaultPlottingToolReference;
						}

						int firstDescriptionQuoteIndex = value.IndexOf(value: '\'');
						var properties =
							value.Remove(startIndex: firstDescriptionQuoteIndex)
								.Split(',');
						var description =
							value.Substring(startIndex: firstDescriptionQuoteIndex + 1);

						return new ToolReference(
							contourColorIndex: Int32.Parse(s: properties[index: 0]),
							markColorIndex: Int32.Parse(s: properties[index: 1]),
							stitchSize: Single.Parse(s: properties[index: 2]),
							notchSize: Single.Parse(s: properties[index: 3]),
							markSize: Single.Parse(s: properties[index: 4]),
							notchType: (MachineNotchType)Int32.Parse(s: properties[index: 5]),
							stitchType: (MachineStitchType)Int32.Parse(s: properties[index: 6]),
							stitchDensity: Single.Parse(s: properties[index: 7]),
							auxiliaryFlags: Int32.Parse(s: properties[index: 8]),
							machineSpeed: Int32.Parse(s: properties[index: 9]),
							description: description);
					});
#else
		public static readonly AtomicElement<ToolReference> LastBarcodeEntityPlottingToolReferenceElement;
#endif

		/// <summary>
		/// Must name a sortable column in the element explorer, since it is stored as free text.
		/// </summary>
		public static readonly string ElementExplorerSortNameDefault = "Width";

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<string> ElementExplorerSortNameElement =
			new AtomicElement<string>(
				name: "ElementExplorerSortName",
				defaultValueProvider: () => ElementExplorerSortNameDefault);
#else
		public static readonly AtomicElement<string> ElementExplorerSortNameElement;
#endif

		/// <summary>
		/// Paired with "Width" above, so the default order is widest first.
		/// </summary>
		public static readonly ListSortDirection ElementExplorerSortDirectionDefault =
			ListSortDirection.Descending;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<ListSortDirection>
			ElementExplorerSortDirectionElement =
				new AtomicElement<ListSortDirection>(
					name: "ElementExplorerSortDirection",
					defaultValueProvider: () => ElementExplorerSortDirectionDefault);
#else
		public static readonly AtomicElement<ListSortDirection> ElementExplorerSortDirectionElement;
#endif

		/// <summary>
		/// Left at false.
		/// </summary>
		public static readonly bool KeepElementsHighlightedWhenSelectedDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> KeepElementsHighlightedWhenSelectedElement =
			new AtomicElement<bool>(
				name: "KeepElementsHighlightedWhenSelected",
				defaultValueProvider: () => KeepElementsHighlightedWhenSelectedDefault);
#else
		public static readonly AtomicElement<bool> KeepElementsHighlightedWhenSelectedElement;
#endif

		/// <summary>
		/// 'new' hides a base-type member of the same name. The same holds for PointSizeElement
		/// below.
		/// </summary>
		public static readonly new PointSize PointSizeDefault = PointSize.Large;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly new AtomicElement<PointSize> PointSizeElement =
			new AtomicElement<PointSize>(
				name: "PointSize",
				defaultValueProvider: () => PointSizeDefault);
#else
		public static readonly new AtomicElement<PointSize> PointSizeElement;
#endif

		/// <summary>
		/// Left at false, so the detection circle is hidden until turned on.
		/// </summary>
		public static readonly bool IsShowingSnapPointDetectionRadiusDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingSnapPointDetectionRadiusElement =
			new AtomicElement<bool>(
				name: "IsShowingSnapPointDetectionRadius",
				defaultValueProvider: () => IsShowingSnapPointDetectionRadiusDefault);
#else
		public static readonly AtomicElement<bool> IsShowingSnapPointDetectionRadiusElement;
#endif

		/// <summary>
		/// These limits, and the step below, are static but not readonly, so any code can reassign
		/// them at run time.
		/// </summary>
		public static double MinimumSnapPointDetectionRadius = .0001;

		public static double MaximumSnapPointDetectionRadius = 100;

		public static double SnapPointDetectionRadiusStep = 1;

		/// <summary>
		/// The default of 10 lies within the 0.0001 to 100 range above.
		/// </summary>
		public static readonly double SnapPointDetectionRadiusDefault = 10;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> SnapPointDetectionRadiusElement =
			new AtomicElement<double>(
				name: "SnapPointDetectionRadius",
				defaultValueProvider: () => SnapPointDetectionRadiusDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> SnapPointDetectionRadiusElement;
#endif

		/// <summary>
		/// These limits are mutable statics, like the snap point detection limits.
		/// </summary>
		public static double MinimumSnapDistance = .0001;

		public static double MaximumSnapDistance = 100;

		/// <summary>
		/// The default of 0.005 is far nearer the 0.0001 minimum than the 100 maximum.
		/// </summary>
		public static readonly double SnapDistanceDefault = .005;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<double> SnapDistanceElement =
			new AtomicElement<double>(
				name: "SnapDistance",
				defaultValueProvider: () => SnapDistanceDefault,
				valueToStringConverter: v => v.ToXmlString(),
				stringToValueConverter: Double.Parse);
#else
		public static readonly AtomicElement<double> SnapDistanceElement;
#endif

		/// <summary>
		/// Left at false.
		/// </summary>
		public static readonly bool IsCreatingOriginalsDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsCreatingOriginalsElement =
			new AtomicElement<bool>(
				name: "IsCreatingOriginals",
				defaultValueProvider: () => IsCreatingOriginalsDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingOriginalsElement;
#endif

		public static readonly bool IsShowingSelectionCenterPointDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingSelectionCenterPointElement =
			new AtomicElement<bool>(
				name: "IsShowingSelectionCenterPoint",
				defaultValueProvider: () => IsShowingSelectionCenterPointDefault);
#else
		public static readonly AtomicElement<bool> IsShowingSelectionCenterPointElement;
#endif

		/// <summary>
		/// Set to true, so creation on mouse down is blocked unless a saved value turns it off.
		/// </summary>
		public static readonly bool IsPreventingCreateOnMouseDownDefault = true;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsPreventingCreateOnMouseDownElement =
			new AtomicElement<bool>(
				name: "IsPreventingCreateOnMouseDown",
				defaultValueProvider: () => IsPreventingCreateOnMouseDownDefault);
#else
		public static readonly AtomicElement<bool> IsPreventingCreateOnMouseDownElement;
#endif

		/// <summary>
		/// Left at false, so the rotate action leaves the background image as it is by default.
		/// </summary>
		public static readonly bool IsRotatingBackgroundImageInRotateActionDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool>
			IsRotatingBackgroundImageInRotateActionElement =
				new AtomicElement<bool>(
					name: "IsRotatingBackgroundImageInRotateAction",
					defaultValueProvider: () =>
						IsRotatingBackgroundImageInRotateActionDefault);
#else
		public static readonly AtomicElement<bool> IsRotatingBackgroundImageInRotateActionElement;
#endif

		/// <summary>
		/// Left at false, so the pattern collection does not start in the tile layout.
		/// </summary>
		public static readonly bool IsPatternCollectionTileLayoutDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsPatternCollectionTileLayoutElement =
			new AtomicElement<bool>(
				name: "IsPatternCollectionTileLayout",
				defaultValueProvider: () => IsPatternCollectionTileLayoutDefault);
#else
		public static readonly AtomicElement<bool> IsPatternCollectionTileLayoutElement;
#endif

		public static readonly bool IsShowingDetailsColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingDetailsColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingDetailsColumn",
				defaultValueProvider: () => IsShowingDetailsColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingDetailsColumnElement;
#endif

		/// <summary>
		/// Set to true, so this column shows by default while the other columns start hidden.
		/// </summary>
		public static readonly bool IsShowingSeamToolColumnDefault = true;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingSeamToolColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingSeamToolColumn",
				defaultValueProvider: () => IsShowingSeamToolColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingSeamToolColumnElement;
#endif

		public static readonly bool IsShowingSeamWidthColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingSeamWidthColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingSeamWidthColumn",
				defaultValueProvider: () => IsShowingSeamWidthColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingSeamWidthColumnElement;
#endif

		public static readonly bool IsShowingNotchesColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingNotchesColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingNotchesColumn",
				defaultValueProvider: () => IsShowingNotchesColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingNotchesColumnElement;
#endif

		public static readonly bool IsShowingAnchorsColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingAnchorsColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingAnchorsColumn",
				defaultValueProvider: () => IsShowingAnchorsColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingAnchorsColumnElement;
#endif

		public static readonly bool IsShowingAlignmentColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingAlignmentColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingAlignmentColumn",
				defaultValueProvider: () => IsShowingAlignmentColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingAlignmentColumnElement;
#endif

		/// <summary>
		/// The blank line that follows is the only gap between a default and its element in this
		/// file. It has no effect.
		/// </summary>
		public static readonly bool IsShowingRegisterMarkerColumnDefault;
		

		/// <summary>
		/// The member says "Markers" but the element name and default say "Marker". The element
		/// name is the saved key.
		/// </summary>
#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingRegisterMarkersColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingRegisterMarkerColumn",
				defaultValueProvider: () => IsShowingRegisterMarkerColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingRegisterMarkersColumnElement;
#endif

		public static readonly bool IsShowingGroupedColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingGroupedColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingGroupedColumn",
				defaultValueProvider: () => IsShowingGroupedColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingGroupedColumnElement;
#endif

		public static readonly bool IsShowingPriorityColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingPriorityColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingPriorityColumn",
				defaultValueProvider: () => IsShowingPriorityColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingPriorityColumnElement;
#endif

		public static readonly bool IsShowingPerimeterColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingPerimeterColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingPerimeterColumn",
				defaultValueProvider: () => IsShowingPerimeterColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingPerimeterColumnElement;
#endif

		public static readonly bool IsShowingPerimeterExcludeColumnDefault;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsShowingPerimeterExcludeColumnElement =
			new AtomicElement<bool>(
				name: "IsShowingPerimeterExcludeColumn",
				defaultValueProvider: () => IsShowingPerimeterExcludeColumnDefault);
#else
		public static readonly AtomicElement<bool> IsShowingPerimeterExcludeColumnElement;
#endif

		/// <summary>
		/// Written out as false, although an unassigned bool would also be false.
		/// </summary>
		public static readonly bool IsCreatingSingleNotchesFreehandDefault = false;

#if PATTERN_EDITOR_SETTINGS_BY_NAME
		public static readonly AtomicElement<bool> IsCreatingSingleNotchesFreehandElement =
			new AtomicElement<bool>(
				name: "IsCreatingSingleNotchesFreehand",
				defaultValueProvider: () => IsCreatingSingleNotchesFreehandDefault);
#else
		public static readonly AtomicElement<bool> IsCreatingSingleNotchesFreehandElement;
#endif
		#endregion
	}
}
