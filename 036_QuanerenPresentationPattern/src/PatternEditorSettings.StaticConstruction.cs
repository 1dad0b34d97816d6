/*
 * Builds, once for the type, the static defaults, value bounds and storage descriptors for every
 * setting of the pattern editor. The work runs in two passes. The first pass assigns each plain
 * setting's default, plus a minimum and maximum for many numeric ones. It also creates a one-entry
 * AtomicVersion array that ties version 1 of the setting to its constant in
 * PatternEditorSettingsXml.Constants.V0001, a read delegate and a build delegate. The second pass
 * wraps each array in an AtomicElement with an underscore-prefixed name and a default, passed as a
 * value or, for settings objects and some tool references, as a factory lambda. Every result lands
 * in static members of the partial class, so an element must be built after the default it takes
 * by value; the lambdas read their value only when invoked.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using XElement = System.Xml.Linq.XElement;

namespace Quaneren.Presentation.Pattern
{
	[Obfuscation(Exclude = true)]
	public partial class PatternEditorSettings : SettingsBase, IEditorSettings
	{
		#region static construction

		/// <summary>
		/// C# runs a static constructor once, before the first instance is created or any static
		/// member is read. Every default, bound and element assigned here is therefore in place
		/// before any PatternEditorSettings object exists. If any step throws, the runtime raises a
		/// TypeInitializationException, and later uses of the type fail the same way. Every reader,
		/// builder and constant named below is thus a dependency of the whole class.
		/// </summary>
		static PatternEditorSettings()
		{
			// Both coordinates are positive infinity, which no finite position equals, so
			// comparing a location with this default separates it from every finite one. Point is
			// a struct, so its value is copied when it is passed to the window location element in
			// the second pass. The assignment must therefore stay above that element.
			WindowLocationDefault = new Point(double.PositiveInfinity, double.PositiveInfinity);

			// Every versions array in this constructor has this shape: exactly one AtomicVersion,
			// numbered 1, naming its constant from the V0001 set, with a reader-style delegate
			// third and a builder-style delegate fourth. Each array is a local passed to exactly
			// one AtomicElement in the second pass and is kept nowhere else.
			AtomicVersion<Point>[] windowLocationVersions = new[]
			{
				new AtomicVersion<Point>(
					1,
					PatternEditorSettingsXml.Constants.V0001.WindowLocation,
					AtomicReader.ReadAsPoint,
					AtomicBuilder.BuildAsIs
				)
			};

			// A fixed 1680 by 1050 size, with a width-to-height ratio of 1.6, is what the window
			// size element receives as its default. Like every value-typed default here, it is
			// read when the element is constructed. Reassigning it after the second pass would
			// leave that element's default unchanged.
			WindowSizeDefault = new Size(1680D, 1050D);

			// The reader follows the element type: ReadAsSize for Size, ReadAsPoint for Point
			// above, and ReadAsBoolean, ReadAsDouble, ReadAsFloat, ReadAsInteger, ReadAsString or
			// ReadAsEnum further down. BuildAsIs is the one builder used for all of these plain
			// values.
			AtomicVersion<Size>[] windowSizeVersions = new[]
			{
				new AtomicVersion<Size>(
					1,
					PatternEditorSettingsXml.Constants.V0001.WindowSize,
					AtomicReader.ReadAsSize,
					AtomicBuilder.BuildAsIs
				)
			};

			// This is assigned explicitly even though false equals default(bool). The value handed
			// to its element therefore does not depend on how the field was initialized elsewhere
			// in the partial class.
			IsWindowMaximizedDefault = false;

			AtomicVersion<bool>[] isWindowMaximizedVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsWindowMaximized,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// No value for DefaultPlottingToolReferenceDefault is assigned in this constructor;
			// its element reads that member as it stands when the element is built. ToolReference
			// is read through ToolReferenceXml.ObjectBuilder.BuildObject and built through
			// ToolReferenceXml.ElementBuilder.BuildElement. The four last-used plotting tool
			// references near the end reuse the same pair.
			AtomicVersion<ToolReference>[] defaultPlottingToolReferenceVersions = new[]
			{
				new AtomicVersion<ToolReference>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DefaultPlottingTool,
					ToolReferenceXml.ObjectBuilder.BuildObject,
					ToolReferenceXml.ElementBuilder.BuildElement
				)
			};

			// From here through the plot priority tool, each settings type pairs its own Xml
			// class's ObjectBuilder.BuildObject in the reader slot with its
			// ElementBuilder.BuildElement in the builder slot. None of these types gets a default
			// in this pass, because their elements take a factory lambda instead of a stored
			// value.
			AtomicVersion<Tools.Selectors.SelectorToolSettings>[] selectorToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Selectors.SelectorToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SelectorToolSettings,
					Tools.Selectors.SelectorToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Selectors.SelectorToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Seventeen creation tool types follow, from point through anchor, all in
			// Tools.Creating. Each one has its own V0001 constant and its own local array, so
			// adding or removing one creation tool touches one array here and one element in the
			// second pass.
			AtomicVersion<Tools.Creating.PointCreationToolSettings>[] pointCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.PointCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PointCreationToolSettings,
					Tools.Creating.PointCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.PointCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.ArcCreationToolSettings>[] arcCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.ArcCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ArcCreationToolSettings,
					Tools.Creating.ArcCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.ArcCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Arc and arc sweep creation are separate types with separate constants and separate
			// elements. Changing how one is read or built leaves the other untouched.
			AtomicVersion<Tools.Creating.ArcSweepCreationToolSettings>[] arcSweepCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.ArcSweepCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ArcSweepCreationToolSettings,
					Tools.Creating.ArcSweepCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.ArcSweepCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.BezierCreationToolSettings>[] bezierCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.BezierCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BezierCreationToolSettings,
					Tools.Creating.BezierCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.BezierCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.CircleCreationToolSettings>[] circleCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.CircleCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.CircleCreationToolSettings,
					Tools.Creating.CircleCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.CircleCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.EllipseCreationToolSettings>[] ellipseCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.EllipseCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.EllipseCreationToolSettings,
					Tools.Creating.EllipseCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.EllipseCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.LineCreationToolSettings>[] lineCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.LineCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LineCreationToolSettings,
					Tools.Creating.LineCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.LineCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The poly and polygon creation settings are two different types, each with its own
			// constant, array and element, despite their close names. A change to one does not
			// carry over to the other.
			AtomicVersion<Tools.Creating.PolyCreationToolSettings>[] polyCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.PolyCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PolyCreationToolSettings,
					Tools.Creating.PolyCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.PolyCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.SplineCreationToolSettings>[] splineCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.SplineCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SplineCreationToolSettings,
					Tools.Creating.SplineCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.SplineCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.RectangleCreationToolSettings>[] rectangleCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.RectangleCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.RectangleCreationToolSettings,
					Tools.Creating.RectangleCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.RectangleCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.PolygonCreationToolSettings>[] polygonCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.PolygonCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PolygonCreationToolSettings,
					Tools.Creating.PolygonCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.PolygonCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.TriangleCreationToolSettings>[] triangleCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.TriangleCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.TriangleCreationToolSettings,
					Tools.Creating.TriangleCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.TriangleCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Text creation settings use the same object and element builder pattern as the
			// geometric tools. Whatever text-specific content they hold is handled inside
			// TextCreationToolSettingsXml, not here.
			AtomicVersion<Tools.Creating.TextCreationToolSettings>[] textCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.TextCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.TextCreationToolSettings,
					Tools.Creating.TextCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.TextCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.BarcodeCreationToolSettings>[] barcodeCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.BarcodeCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BarcodeCreationToolSettings,
					Tools.Creating.BarcodeCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.BarcodeCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Creating.NotchCreationToolSettings>[] notchCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.NotchCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.NotchCreationToolSettings,
					Tools.Creating.NotchCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.NotchCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Single notch creation and evenly spaced notch creation have separate settings types
			// and separate constants. Each has its own factory default in the second pass, so
			// neither shares an object with the other.
			AtomicVersion<Tools.Creating.EvenlySpacedNotchCreationToolSettings>[] evenlySpacedNotchCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.EvenlySpacedNotchCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.EvenlySpacedNotchCreationToolSettings,
					Tools.Creating.EvenlySpacedNotchCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.EvenlySpacedNotchCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Anchor creation closes the Tools.Creating group; the entries after it come from
			// other tool namespaces.
			AtomicVersion<Tools.Creating.AnchorCreationToolSettings>[] anchorCreationToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Creating.AnchorCreationToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AnchorCreationToolSettings,
					Tools.Creating.AnchorCreationToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Creating.AnchorCreationToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The origin tool is the only settings type in this constructor taken from
			// Tools.Coordinates.
			AtomicVersion<Tools.Coordinates.OriginToolSettings>[] originToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Coordinates.OriginToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.OriginToolSettings,
					Tools.Coordinates.OriginToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Coordinates.OriginToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The editing tools from break through mirror live in Tools.Editing, apart from the
			// legacy extend-trim type, which sits in its own nested namespace.
			AtomicVersion<Tools.Editing.BreakToolSettings>[] breakToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.BreakToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BreakToolSettings,
					Tools.Editing.BreakToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.BreakToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Editing.BreakAtCornersToolSettings>[] breakAtCornersToolVersions = new[]
			{
				new AtomicVersion<Tools.Editing.BreakAtCornersToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BreakAtCornersToolSettings,
					Tools.Editing.BreakAtCornersToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.BreakAtCornersToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Editing.AddRemovePointsToolSettings>[] addRemovePointsToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.AddRemovePointsToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AddRemovePointsToolSettings,
					Tools.Editing.AddRemovePointsToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.AddRemovePointsToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The point-at-distance type is PointAtDistanceToolSettings, while its local, element
			// and element name use "PointAtDistanceSettings". Searches for this setting need both
			// spellings.
			AtomicVersion<Tools.Editing.PointAtDistanceToolSettings>[] pointAtDistanceSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.PointAtDistanceToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PointAtDistanceToolSettings,
					Tools.Editing.PointAtDistanceToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.PointAtDistanceToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Editing.AlignToolSettings>[] alignToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.AlignToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AlignToolSettings,
					Tools.Editing.AlignToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.AlignToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Editing.AlignParallelToolSettings>[] alignParallelToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.AlignParallelToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AlignParallelToolSettings,
					Tools.Editing.AlignParallelToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.AlignParallelToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Editing.LengthToolSettings>[] lengthToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.LengthToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LengthToolSettings,
					Tools.Editing.LengthToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.LengthToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// This entry uses Tools.Editing.ExtendTrimToolSettings; the legacy entry that follows
			// uses a different type of the same simple name from Tools.Editing.ExtendTrimLegacy.
			// The namespace prefix is what tells the two apart, so it must be kept when either
			// line is edited.
			AtomicVersion<Tools.Editing.ExtendTrimToolSettings>[] extendTrimToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.ExtendTrimToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ExtendTrimToolSettings,
					Tools.Editing.ExtendTrimToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.ExtendTrimToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The legacy extend-trim settings get their own V0001 constant and element name, so
			// both extend-trim settings objects are kept side by side rather than one replacing
			// the other.
			AtomicVersion<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings>[] extendTrimLegacyToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ExtendTrimLegacyToolSettings,
					Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// A boolean stored next to the two extend-trim settings. Nothing in this constructor
			// picks between them by it. Unlike the other plain values, its default is assigned in
			// the second pass, directly above its element, which still keeps the required order of
			// default before element.
			AtomicVersion<bool>[] useAdvancedExtendTrimToolVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.UseAdvancedExtendTrimTool,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The mirror tool ends the Tools.Editing group.
			AtomicVersion<Tools.Editing.MirrorToolSettings>[] mirrorToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Editing.MirrorToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.MirrorToolSettings,
					Tools.Editing.MirrorToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Editing.MirrorToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The combine entry's type is CombineEntitiesSettings, read and built through
			// CombineEntitiesSettingsXml, while its constant, local and element all use the
			// "CombineToolSettings" name.
			AtomicVersion<Tools.Actions.CombineEntitiesSettings>[] combineToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.CombineEntitiesSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.CombineToolSettings,
					Tools.Actions.CombineEntitiesSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.CombineEntitiesSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.MergeToolSettings>[] mergeToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.MergeToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.MergeToolSettings,
					Tools.Actions.MergeToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.MergeToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.MoveToolSettings>[] moveToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.MoveToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.MoveToolSettings,
					Tools.Actions.MoveToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.MoveToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.RotateToolSettings>[] rotateToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.RotateToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.RotateToolSettings,
					Tools.Actions.RotateToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.RotateToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.ScaleToolSettings>[] scaleToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.ScaleToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ScaleToolSettings,
					Tools.Actions.ScaleToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.ScaleToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.ThinToolSettings>[] thinToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.ThinToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ThinToolSettings,
					Tools.Actions.ThinToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.ThinToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.CircleToPointToolSettings>[] circleToPointToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.CircleToPointToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.CircleToPointToolSettings,
					Tools.Actions.CircleToPointToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.CircleToPointToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Four duplicate variants follow: array, delta, offset and polar array. Each has its
			// own type, constant and element, so their settings are stored independently of one
			// another.
			AtomicVersion<Tools.Actions.DuplicateArrayToolSettings>[] duplicateArrayToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.DuplicateArrayToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DuplicateArrayToolSettings,
					Tools.Actions.DuplicateArrayToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.DuplicateArrayToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.DuplicateDeltaToolSettings>[] duplicateDeltaToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.DuplicateDeltaToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DuplicateDeltaToolSettings,
					Tools.Actions.DuplicateDeltaToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.DuplicateDeltaToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.DuplicateOffsetToolSettings>[] duplicateOffsetToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.DuplicateOffsetToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DuplicateOffsetToolSettings,
					Tools.Actions.DuplicateOffsetToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.DuplicateOffsetToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Actions.DuplicatePolarArrayToolSettings>[] duplicatePolarArrayToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Actions.DuplicatePolarArrayToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DuplicatePolarArrayToolSettings,
					Tools.Actions.DuplicatePolarArrayToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Actions.DuplicatePolarArrayToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// These seven types, from convert to spline through Bezier fillet, are written without
			// a Tools prefix. They resolve through this file's using directives or the enclosing
			// namespace, so moving any of them to another namespace needs a matching using here.
			AtomicVersion<ConvertToSplineToolSettings>[] convertToSplineToolSettingsVersions = new[]
			{
				new AtomicVersion<ConvertToSplineToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ConvertToSplineToolSettings,
					ConvertToSplineToolSettingsXml.ObjectBuilder.BuildObject,
					ConvertToSplineToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ArcFitToolSettings>[] arcFitToolSettingsVersions = new[]
			{
				new AtomicVersion<ArcFitToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ArcFitToolSettings,
					ArcFitToolSettingsXml.ObjectBuilder.BuildObject,
					ArcFitToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ArcOffsetToolSettings>[] arcOffsetToolSettingsVersions = new[]
			{
				new AtomicVersion<ArcOffsetToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ArcOffsetToolSettings,
					ArcOffsetToolSettingsXml.ObjectBuilder.BuildObject,
					ArcOffsetToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ConvertToBezierToolSettings>[] convertToBezierToolSettingsVersions = new[]
			{
				new AtomicVersion<ConvertToBezierToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ConvertToBezierToolSettings,
					ConvertToBezierToolSettingsXml.ObjectBuilder.BuildObject,
					ConvertToBezierToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<BezierFitToolSettings>[] bezierFitToolSettingsVersions = new[]
			{
				new AtomicVersion<BezierFitToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BezierFitToolSettings,
					BezierFitToolSettingsXml.ObjectBuilder.BuildObject,
					BezierFitToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ArcFilletToolSettings>[] arcFilletToolSettingsVersions = new[]
			{
				new AtomicVersion<ArcFilletToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ArcFilletToolSettings,
					ArcFilletToolSettingsXml.ObjectBuilder.BuildObject,
					ArcFilletToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<BezierFilletToolSettings>[] bezierFilletToolSettingsVersions = new[]
			{
				new AtomicVersion<BezierFilletToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BezierFilletToolSettings,
					BezierFilletToolSettingsXml.ObjectBuilder.BuildObject,
					BezierFilletToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// The three guide tools (angle, distance and tangent) come from Tools.Guides and
			// follow the same object and element builder pairing as the other tool settings.
			AtomicVersion<Tools.Guides.AngleGuideToolSettings>[] angleGuideToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Guides.AngleGuideToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AngleGuideToolSettings,
					Tools.Guides.AngleGuideToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Guides.AngleGuideToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Guides.DistanceGuideToolSettings>[] distanceGuideToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Guides.DistanceGuideToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.DistanceGuideToolSettings,
					Tools.Guides.DistanceGuideToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Guides.DistanceGuideToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<Tools.Guides.TangentGuideToolSettings>[] tangentGuideToolSettingsVersions = new[]
			{
				new AtomicVersion<Tools.Guides.TangentGuideToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.TangentGuideToolSettings,
					Tools.Guides.TangentGuideToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Guides.TangentGuideToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// Plot priority, from Tools.Optimizing, is the last settings-object entry. Every
			// plain-valued setting from here on goes through AtomicReader and AtomicBuilder.
			AtomicVersion<Tools.Optimizing.PlotPriorityToolSettings>[] plotPriorityToolVersions = new[]
			{
				new AtomicVersion<Tools.Optimizing.PlotPriorityToolSettings>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PlotPriorityToolSettings,
					Tools.Optimizing.PlotPriorityToolSettingsXml.ObjectBuilder.BuildObject,
					Tools.Optimizing.PlotPriorityToolSettingsXml.ElementBuilder.BuildElement
				)
			};

			// This preview flag starts on. Like every boolean below, it is read with ReadAsBoolean
			// and built with BuildAsIs.
			IsShowingGeometryPointSelectionPreviewDefault = true;

			AtomicVersion<bool>[] isShowingGeometryPointSelectionPreviewVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingGeometryPointSelectionPreview,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The lower opacity bound reuses MinimumWindowSize, as do the grid backdrop opacity
			// minimum, the snap distance minimum and the rotation snapping default. Changing that
			// one constant moves all four together.
			MinimumBackgroundPhotoOpacity = MinimumWindowSize;
			// The opacity range tops out at 100, and the default sits at that maximum.
			MaximumBackgroundPhotoOpacity = 100D;
			BackgroundPhotoOpacityDefault = 100D;

			AtomicVersion<double>[] backgroundPhotoOpacityVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.BackgroundPhotoOpacity,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// The highlight size is a float in the range 2 to 6, with a default of 3, one unit
			// above the minimum. The literals, ReadAsFloat and the element are all float-typed, so
			// no conversion happens between them.
			MinimumElementHighlightSize = 2F;
			MaximumElementHighlightSize = 6F;
			ElementHighlightSizeDefault = 3F;

			AtomicVersion<float>[] elementHighlightSizeVersions = new[]
			{
				new AtomicVersion<float>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ElementHighlightSize,
					AtomicReader.ReadAsFloat,
					AtomicBuilder.BuildAsIs
				)
			};

			// One pair of stroke dash bounds, 1 to 10, is set here, and no separate pair exists
			// for the second dash. Both dash defaults, 6 for the first and 2 for the second, lie
			// inside this range.
			MinimumStrokeDashSize = 1F;
			MaximumStrokeDashSize = 10F;
			PerimeterStrokeDash1Default = 6F;

			AtomicVersion<float>[] perimeterStrokeDash1Versions = new[]
			{
				new AtomicVersion<float>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PerimeterStrokeDash1,
					AtomicReader.ReadAsFloat,
					AtomicBuilder.BuildAsIs
				)
			};

			// The second dash default is assigned after the first dash's array. It only has to
			// come before the second dash element, which is built in the second pass.
			PerimeterStrokeDash2Default = 2F;

			AtomicVersion<float>[] perimeterStrokeDash2Versions = new[]
			{
				new AtomicVersion<float>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PerimeterStrokeDash2,
					AtomicReader.ReadAsFloat,
					AtomicBuilder.BuildAsIs
				)
			};

			// Removing entities on a new pattern starts enabled; the element captures true when it
			// is built.
			NewPatternRemoveEntitiesDefault = true;

			AtomicVersion<bool>[] newPatternRemoveEntitiesVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.NewPatternRemoveEntities,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// SeamStyle is one of four enum settings here, with grid scaling mode, sort direction
			// and point size. Each is read with ReadAsEnum using its own enum type as the generic
			// argument and built as is.
			SeamStyleDefault = SeamStyle.Extend;

			AtomicVersion<SeamStyle>[] seamStyleVersions = new[]
			{
				new AtomicVersion<SeamStyle>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SeamStyle,
					AtomicReader.ReadAsEnum<SeamStyle>,
					AtomicBuilder.BuildAsIs
				)
			};

			// The allowed duration for intersection snap points is bounded from 100 to 5000. The
			// default of 900 is nine times the minimum and well under a fifth of the maximum.
			MinimumAllowedDurationCreatingIntersectionSnapPoints = 100D;
			MaximumAllowedDurationCreatingIntersectionSnapPoints = 5000D;
			AllowedDurationCreatingIntersectionSnapPointsDefault = 900D;

			AtomicVersion<double>[] allowedDurationCreatingIntersectionSnapPointsVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.AllowedDurationCreatingIntersectionSnapPoints,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// Snap points from element intersections start off, while those from guide
			// intersections, set next, start on. The two switches are stored under separate
			// constants.
			IsCreatingSnapPointsFromElementIntersectionsDefault = false;

			AtomicVersion<bool>[] isCreatingSnapPointsFromElementIntersectionsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingSnapPointsFromElementIntersections,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsCreatingSnapPointsFromGuideIntersectionsDefault = true;

			AtomicVersion<bool>[] isCreatingSnapPointsFromGuideIntersectionsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingSnapPointsFromGuideIntersections,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Tangent and perpendicular snapping each come as a pair: a general flag and one
			// limited to guides (distance guides for tangents). All four start on and are stored
			// independently, so turning one off leaves its partner as it was.
			IsCreatingTangentSnapPointsDefault = true;

			AtomicVersion<bool>[] isCreatingTangentSnapPointsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingTangentSnapPoints,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsCreatingTangentSnapPointsOnDistanceGuidesDefault = true;

			AtomicVersion<bool>[] isCreatingTangentSnapPointsOnDistanceGuidesVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingTangentSnapPointsOnDistanceGuides,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsCreatingPerpendicularSnapPointsDefault = true;

			AtomicVersion<bool>[] isCreatingPerpendicularSnapPointsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingPerpendicularSnapPoints,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsCreatingPerpendicularSnapPointsOnGuidesDefault = true;

			AtomicVersion<bool>[] isCreatingPerpendicularSnapPointsOnGuidesVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingPerpendicularSnapPointsOnGuides,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Snapping to a guide's center and to its lines are two independent flags, both on by
			// default.
			IsAllowingSnappingToGuideCenterDefault = true;

			AtomicVersion<bool>[] isAllowingSnappingToGuideCenterVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsAllowingSnappingToGuideCenter,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsAllowingSnappingToGuideLinesDefault = true;

			AtomicVersion<bool>[] isAllowingSnappingToGuideLinesVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsAllowingSnappingToGuideLines,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Grid visibility, grid labels, grid snapping and hiding the centermark with the grid
			// are four separate booleans, all defaulting to true.
			IsShowingGridDefault = true;

			AtomicVersion<bool>[] isShowingGridVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingGrid,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingGridLabelsDefault = true;

			AtomicVersion<bool>[] isShowingGridLabelsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingGridLabels,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsSnappingToGridDefault = true;

			AtomicVersion<bool>[] isSnappingToGridVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsSnappingToGrid,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsHidingCentermarkWithGridDefault = true;

			AtomicVersion<bool>[] isHidingCentermarkWithGridVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsHidingCentermarkWithGrid,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Grid scaling starts in the Exponential mode of GridScalingFormulaType.
			GridScalingModeDefault = GridScalingFormulaType.Exponential;

			AtomicVersion<GridScalingFormulaType>[] gridScalingModeVersions = new[]
			{
				new AtomicVersion<GridScalingFormulaType>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridScalingMode,
					AtomicReader.ReadAsEnum<GridScalingFormulaType>,
					AtomicBuilder.BuildAsIs
				)
			};

			// Cell spacing defaults to 1. No minimum or maximum is set for it in this constructor,
			// unlike the density and font size settings around it.
			GridCellSpacingDefault = 1D;

			AtomicVersion<double>[] gridCellSpacingVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridCellSpacing,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// The spacing-minimum flag starts off and is stored as its own boolean, next to the
			// spacing value.
			IsGridCellSpacingMinimumDefault = false;

			AtomicVersion<bool>[] isGridCellSpacingMinimumVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsGridCellSpacingMinimum,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The density is an int from 1 to 3, and these bounds match the keys of the map below.
			MinimumGridDensity = 1;
			MaximumGridDensity = 3;

			// The keys cover exactly the density range 1 to 3, and each maps to a value that
			// doubles per step: 10, 20, 40. A density outside 1 to 3 has no entry, so
			// MinimumGridDensity, MaximumGridDensity and these keys must change together. The map
			// itself gets no element in the second pass.
			GridCellDensityMap = new Dictionary<int, int>
			{
				{1, 10},
				{2, 20},
				{3, 40}
			};

			// The default density 2 maps to 20 in the table above, the middle of the three
			// entries.
			GridDensityDefault = 2;

			AtomicVersion<int>[] gridDensityVersions = new[]
			{
				new AtomicVersion<int>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridDensity,
					AtomicReader.ReadAsInteger,
					AtomicBuilder.BuildAsIs
				)
			};

			// Alternating colors on rows start off and on columns start on, while the swap flag
			// below starts off. These are three independent booleans.
			IsUsingAlternatingColorsOnGridRowsDefault = false;

			AtomicVersion<bool>[] isUsingAlternatingColorsOnGridRowsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsUsingAlternatingColorsOnGridRows,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsUsingAlternatingColorsOnGridColumnsDefault = true;

			AtomicVersion<bool>[] isUsingAlternatingColorsOnGridColumnsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsUsingAlternatingColorsOnGridColumns,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsSwappingAlternatingColorsDefault = false;

			AtomicVersion<bool>[] isSwappingAlternatingColorsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsSwappingAlternatingColors,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The grid backdrop starts on, and its opacity setting follows.
			IsUsingGridBackdropDefault = true;

			AtomicVersion<bool>[] isUsingGridBackdropVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsUsingGridBackdrop,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Backdrop opacity shares its lower bound with the background photo opacity through
			// MinimumWindowSize and has the same upper bound of 100. Its default is 60, not the
			// maximum.
			MinimumGridBackdropOpacity = MinimumWindowSize;
			MaximumGridBackdropOpacity = 100D;
			GridBackdropOpacityDefault = 60D;

			AtomicVersion<double>[] gridBackdropOpacityVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridBackdropOpacity,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// The font family default is a literal string, stored with ReadAsString and BuildAsIs.
			// Nothing here checks that a font of that name exists.
			GridFontFamilyNameDefault = "Verdana";

			AtomicVersion<string>[] gridFontFamilyNameVersions = new[]
			{
				new AtomicVersion<string>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridFontFamilyName,
					AtomicReader.ReadAsString,
					AtomicBuilder.BuildAsIs
				)
			};

			// Font size is bounded from 8 to 20, and its default of 12 lies inside that range.
			MinimumGridFontSize = 8D;
			MaximumGridFontSize = 20D;
			GridFontSizeDefault = 12F;

			AtomicVersion<float>[] gridFontSizeVersions = new[]
			{
				new AtomicVersion<float>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridFontSize,
					AtomicReader.ReadAsFloat,
					AtomicBuilder.BuildAsIs
				)
			};

			// Grid color presets are the only list-valued setting, read with
			// GridColorPresetSettingsXml.ObjectBuilder.BuildList and built with
			// ElementBuilder.BuildFromList. No default is assigned in this pass, because the
			// element's factory reads GridColorPresetsDefault when it is invoked.
			AtomicVersion<List<GridColorPresetSettings>>[] gridColorPresetsVersions = new[]
			{
				new AtomicVersion<List<GridColorPresetSettings>>(
					1,
					PatternEditorSettingsXml.Constants.V0001.GridColorPresets,
					GridColorPresetSettingsXml.ObjectBuilder.BuildList,
					GridColorPresetSettingsXml.ElementBuilder.BuildFromList
				)
			};

			// The selected preset is its own integer setting with a default of 0, stored
			// separately from the preset list.
			SelectedGridColorPresetDefault = 0;

			AtomicVersion<int>[] selectedGridColorPresetVersions = new[]
			{
				new AtomicVersion<int>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SelectedGridColorPreset,
					AtomicReader.ReadAsInteger,
					AtomicBuilder.BuildAsIs
				)
			};

			// The default lies inside the bounds at exactly half the maximum: 0.7853981633974483 ×
			// 2 = 1.5707963267948966. The maximum is 90 times the minimum.
			MinimumRadialSnappingDelta = 0.01745329251994329500;
			MaximumRadialSnappingDelta = 1.57079632679489660000;
			RadialSnappingDeltaDefault = 0.785398163397448300;

			AtomicVersion<double>[] radialSnappingDeltaVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.RadialSnappingDelta,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// The divisor ranges from 0.01 to 2, and its default of 2 equals the maximum, so from
			// the default it can only be lowered.
			MinimumRadialSnappingMultiplierDivisor = 0.01D;
			MaximumRadialSnappingMultiplierDivisor = 2D;
			RadialSnappingMultiplierDivisorDefault = 2D;

			AtomicVersion<double>[] radialSnappingMultiplierDivisorVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.RadialSnappingMultiplierDivisor,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// Rotation snapping starts enabled; its delta and bounds are set next.
			IsRotationSnappingDefault = true;

			AtomicVersion<bool>[] isRotationSnappingVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsRotationSnapping,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// These bounds repeat the radial snapping delta's literals exactly. They are separate
			// statics, so keeping the two ranges equal means editing both pairs.
			MinimumRotationSnappingDelta = 0.01745329251994329500;
			MaximumRotationSnappingDelta = 1.57079632679489660000;
			// The default is converted with CallabexMath.ToRadians, so MinimumWindowSize is taken
			// here as a value in degrees. Changing that constant changes this default.
			RotationSnappingDeltaDefault = CallabexMath.ToRadians(MinimumWindowSize);

			AtomicVersion<double>[] rotationSnappingDeltaVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.RotationSnappingDelta,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// Four last-used plotting tool references follow: point, continuous, text and barcode.
			// All use the ToolReferenceXml builder pair, and none has a default set here, since
			// their elements read a default through a lambda.
			AtomicVersion<ToolReference>[] lastPointEntityPlottingToolReferenceVersions = new[]
			{
				new AtomicVersion<ToolReference>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LastPointEntityPlottingToolReference,
					ToolReferenceXml.ObjectBuilder.BuildObject,
					ToolReferenceXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ToolReference>[] lastContinuousEntityPlottingToolReferenceVersions = new[]
			{
				new AtomicVersion<ToolReference>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LastContinuousEntityPlottingToolReference,
					ToolReferenceXml.ObjectBuilder.BuildObject,
					ToolReferenceXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ToolReference>[] lastTextEntityPlottingToolReferenceVersions = new[]
			{
				new AtomicVersion<ToolReference>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LastTextEntityPlottingToolReference,
					ToolReferenceXml.ObjectBuilder.BuildObject,
					ToolReferenceXml.ElementBuilder.BuildElement
				)
			};

			AtomicVersion<ToolReference>[] lastBarcodeEntityPlottingToolReferenceVersions = new[]
			{
				new AtomicVersion<ToolReference>(
					1,
					PatternEditorSettingsXml.Constants.V0001.LastBarcodeEntityPlottingToolReference,
					ToolReferenceXml.ObjectBuilder.BuildObject,
					ToolReferenceXml.ElementBuilder.BuildElement
				)
			};

			// nameof turns the property name into a string at compile time, so renaming
			// ElementExplorerBaseItem.Name updates this default. Sort names already stored as text
			// through ReadAsString do not change with it.
			ElementExplorerSortNameDefault = nameof(Elements.ElementExplorerBaseItem.Name);

			AtomicVersion<string>[] elementExplorerSortNameVersions = new[]
			{
				new AtomicVersion<string>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ElementExplorerSortName,
					AtomicReader.ReadAsString,
					AtomicBuilder.BuildAsIs
				)
			};

			// Ascending is a ListSortDirection value, read and built like the other enum settings.
			ElementExplorerSortDirectionDefault = ListSortDirection.Ascending;

			AtomicVersion<ListSortDirection>[] elementExplorerSortDirectionVersions = new[]
			{
				new AtomicVersion<ListSortDirection>(
					1,
					PatternEditorSettingsXml.Constants.V0001.ElementExplorerSortDirection,
					AtomicReader.ReadAsEnum<ListSortDirection>,
					AtomicBuilder.BuildAsIs
				)
			};

			// Keeping selected elements highlighted starts enabled.
			KeepElementsHighlightedWhenSelectedDefault = true;

			AtomicVersion<bool>[] keepElementsHighlightedWhenSelectedVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.KeepElementsHighlightedWhenSelected,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Point size is an enum setting with Medium as the default.
			PointSizeDefault = PointSize.Medium;

			AtomicVersion<PointSize>[] pointSizeVersions = new[]
			{
				new AtomicVersion<PointSize>(
					1,
					PatternEditorSettingsXml.Constants.V0001.PointSize,
					AtomicReader.ReadAsEnum<PointSize>,
					AtomicBuilder.BuildAsIs
				)
			};

			// Showing the detection radius starts on, independently of the radius value set next.
			IsShowingSnapPointDetectionRadiusDefault = true;

			AtomicVersion<bool>[] isShowingSnapPointDetectionRadiusVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingSnapPointDetectionRadius,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The radius moves from 100 to 200 in steps of 25, giving five values: 100, 125, 150,
			// 175, 200. The default is tied to the minimum, so raising
			// MinimumSnapPointDetectionRadius raises the default with it. The step gets no element
			// of its own.
			MinimumSnapPointDetectionRadius = 100D;
			MaximumSnapPointDetectionRadius = 200D;
			SnapPointDetectionRadiusStep = 25D;
			SnapPointDetectionRadiusDefault = MinimumSnapPointDetectionRadius;

			AtomicVersion<double>[] snapPointDetectionRadiusVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SnapPointDetectionRadius,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// The snap distance ranges from MinimumWindowSize up to 100, with a default of 30.
			MinimumSnapDistance = MinimumWindowSize;
			MaximumSnapDistance = 100D;
			SnapDistanceDefault = 30D;

			AtomicVersion<double>[] snapDistanceVersions = new[]
			{
				new AtomicVersion<double>(
					1,
					PatternEditorSettingsXml.Constants.V0001.SnapDistance,
					AtomicReader.ReadAsDouble,
					AtomicBuilder.BuildAsIs
				)
			};

			// Creating originals starts enabled.
			IsCreatingOriginalsDefault = true;

			AtomicVersion<bool>[] isCreatingOriginalsVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingOriginals,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingSelectionCenterPointDefault = true;

			AtomicVersion<bool>[] isShowingSelectionCenterPointVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingSelectionCenterPoint,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Preventing creation on mouse down and rotating the background image in the rotate
			// action both start off.
			IsPreventingCreateOnMouseDownDefault = false;

			AtomicVersion<bool>[] isPreventingCreateOnMouseDownVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsPreventingCreateOnMouseDown,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsRotatingBackgroundImageInRotateActionDefault = false;

			AtomicVersion<bool>[] isRotatingBackgroundImageInRotateActionVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsRotatingBackgroundImageInRotateAction,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The pattern collection starts in tile layout.
			IsPatternCollectionTileLayoutDefault = true;

			AtomicVersion<bool>[] isPatternCollectionTileLayoutVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsPatternCollectionTileLayout,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Eleven column visibility flags follow. Only the details and notches columns start
			// visible; the other nine start hidden.
			IsShowingDetailsColumnDefault = true;

			AtomicVersion<bool>[] isShowingDetailsColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingDetailsColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingSeamToolColumnDefault = false;

			AtomicVersion<bool>[] isShowingSeamToolColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingSeamToolColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingSeamWidthColumnDefault = false;

			AtomicVersion<bool>[] isShowingSeamWidthColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingSeamWidthColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingNotchesColumnDefault = true;

			AtomicVersion<bool>[] isShowingNotchesColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingNotchesColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingAnchorsColumnDefault = false;

			AtomicVersion<bool>[] isShowingAnchorsColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingAnchorsColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingAlignmentColumnDefault = false;

			AtomicVersion<bool>[] isShowingAlignmentColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingAlignmentColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingRegisterMarkerColumnDefault = false;

			AtomicVersion<bool>[] isShowingRegisterMarkerColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingRegisterMarkerColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingGroupedColumnDefault = false;

			AtomicVersion<bool>[] isShowingGroupedColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingGroupedColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingPriorityColumnDefault = false;

			AtomicVersion<bool>[] isShowingPriorityColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingPriorityColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingPerimeterColumnDefault = false;

			AtomicVersion<bool>[] isShowingPerimeterColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingPerimeterColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			IsShowingPerimeterExcludeColumnDefault = false;

			AtomicVersion<bool>[] isShowingPerimeterExcludeColumnVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsShowingPerimeterExcludeColumn,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// Creating single notches freehand starts on. This is the last default and versions
			// pair of the first pass.
			IsCreatingSingleNotchesFreehandDefault = true;

			AtomicVersion<bool>[] isCreatingSingleNotchesFreehandVersions = new[]
			{
				new AtomicVersion<bool>(
					1,
					PatternEditorSettingsXml.Constants.V0001.IsCreatingSingleNotchesFreehand,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs
				)
			};

			// The second pass starts here. Each AtomicElement takes a distinct underscore-prefixed
			// name, a default, and the array built for it above. Value and string defaults are
			// passed as the static holds them at this moment, so each first-pass assignment must
			// stay above its element; an element moved above its default would capture the field's
			// earlier value.
			WindowLocationElement = new AtomicElement<Point>(
				"_windowLocation", WindowLocationDefault, windowLocationVersions);

			WindowSizeElement = new AtomicElement<Size>(
				"_windowSize", WindowSizeDefault, windowSizeVersions);

			IsWindowMaximizedElement = new AtomicElement<bool>(
				"_isWindowMaximized", IsWindowMaximizedDefault, isWindowMaximizedVersions);

			// The default plotting reference is passed as a value, captured now, while the four
			// last-used references near the end pass lambdas that read their default each time
			// they are invoked.
			DefaultPlottingToolReferenceElement = new AtomicElement<ToolReference>(
				"_defaultPlottingToolReference", DefaultPlottingToolReferenceDefault, defaultPlottingToolReferenceVersions);

			// Settings-object elements get a lambda that calls the type's parameterless
			// constructor. Every invocation yields a new object, so no default instance is shared
			// between invocations. The same pattern repeats for every tool settings element
			// through plot priority.
			SelectorToolSettingsElement = new AtomicElement<Tools.Selectors.SelectorToolSettings>(
				"_selectorToolSettings", () => new Tools.Selectors.SelectorToolSettings(), selectorToolSettingsVersions);

			PointCreationToolSettingsElement = new AtomicElement<Tools.Creating.PointCreationToolSettings>(
				"_pointCreationToolSettings", () => new Tools.Creating.PointCreationToolSettings(), pointCreationToolSettingsVersions);

			ArcCreationToolSettingsElement = new AtomicElement<Tools.Creating.ArcCreationToolSettings>(
				"_arcCreationToolSettings", () => new Tools.Creating.ArcCreationToolSettings(), arcCreationToolSettingsVersions);

			ArcSweepCreationToolSettingsElement = new AtomicElement<Tools.Creating.ArcSweepCreationToolSettings>(
				"_arcSweepCreationToolSettings", () => new Tools.Creating.ArcSweepCreationToolSettings(), arcSweepCreationToolSettingsVersions);

			BezierCreationToolSettingsElement = new AtomicElement<Tools.Creating.BezierCreationToolSettings>(
				"_bezierCreationToolSettings", () => new Tools.Creating.BezierCreationToolSettings(), bezierCreationToolSettingsVersions);

			CircleCreationToolSettingsElement = new AtomicElement<Tools.Creating.CircleCreationToolSettings>(
				"_circleCreationToolSettings", () => new Tools.Creating.CircleCreationToolSettings(), circleCreationToolSettingsVersions);

			EllipseCreationToolSettingsElement = new AtomicElement<Tools.Creating.EllipseCreationToolSettings>(
				"_ellipseCreationToolSettings", () => new Tools.Creating.EllipseCreationToolSettings(), ellipseCreationToolSettingsVersions);

			LineCreationToolSettingsElement = new AtomicElement<Tools.Creating.LineCreationToolSettings>(
				"_lineCreationToolSettings", () => new Tools.Creating.LineCreationToolSettings(), lineCreationToolSettingsVersions);

			PolyCreationToolSettingsElement = new AtomicElement<Tools.Creating.PolyCreationToolSettings>(
				"_polyCreationToolSettings", () => new Tools.Creating.PolyCreationToolSettings(), polyCreationToolSettingsVersions);

			SplineCreationToolSettingsElement = new AtomicElement<Tools.Creating.SplineCreationToolSettings>(
				"_splineCreationToolSettings", () => new Tools.Creating.SplineCreationToolSettings(), splineCreationToolSettingsVersions);

			RectangleCreationToolSettingsElement = new AtomicElement<Tools.Creating.RectangleCreationToolSettings>(
				"_rectangleCreationToolSettings", () => new Tools.Creating.RectangleCreationToolSettings(), rectangleCreationToolSettingsVersions);

			PolygonCreationToolSettingsElement = new AtomicElement<Tools.Creating.PolygonCreationToolSettings>(
				"_polygonCreationToolSettings", () => new Tools.Creating.PolygonCreationToolSettings(), polygonCreationToolSettingsVersions);

			TriangleCreationToolSettingsElement = new AtomicElement<Tools.Creating.TriangleCreationToolSettings>(
				"_triangleCreationToolSettings", () => new Tools.Creating.TriangleCreationToolSettings(), triangleCreationToolSettingsVersions);

			TextCreationToolSettingsElement = new AtomicElement<Tools.Creating.TextCreationToolSettings>(
				"_textCreationToolSettings", () => new Tools.Creating.TextCreationToolSettings(), textCreationToolSettingsVersions);

			BarcodeCreationToolSettingsElement = new AtomicElement<Tools.Creating.BarcodeCreationToolSettings>(
				"_barcodeCreationToolSettings", () => new Tools.Creating.BarcodeCreationToolSettings(), barcodeCreationToolSettingsVersions);

			NotchCreationToolSettingsElement = new AtomicElement<Tools.Creating.NotchCreationToolSettings>(
				"_notchCreationToolSettings", () => new Tools.Creating.NotchCreationToolSettings(), notchCreationToolSettingsVersions);

			// The evenly spaced notch element gets a factory of its own type, separate from the
			// single notch element above it.
			EvenlySpacedNotchCreationToolSettingsElement = new AtomicElement<Tools.Creating.EvenlySpacedNotchCreationToolSettings>(
				"_evenlySpacedNotchCreationToolSettings", () => new Tools.Creating.EvenlySpacedNotchCreationToolSettings(), evenlySpacedNotchCreationToolSettingsVersions);

			AnchorCreationToolSettingsElement = new AtomicElement<Tools.Creating.AnchorCreationToolSettings>(
				"_anchorCreationToolSettings", () => new Tools.Creating.AnchorCreationToolSettings(), anchorCreationToolSettingsVersions);

			OriginToolSettingsElement = new AtomicElement<Tools.Coordinates.OriginToolSettings>(
				"_originToolSettings", () => new Tools.Coordinates.OriginToolSettings(), originToolSettingsVersions);

			BreakToolSettingsElement = new AtomicElement<Tools.Editing.BreakToolSettings>(
				"_breakToolSettings", () => new Tools.Editing.BreakToolSettings(), breakToolSettingsVersions);

			// The break-at-corners element takes the array named breakAtCornersToolVersions, the
			// one local in this group without "Settings" in its name.
			BreakAtCornersToolSettingsElement = new AtomicElement<Tools.Editing.BreakAtCornersToolSettings>(
				"_breakAtCornersToolSettings", () => new Tools.Editing.BreakAtCornersToolSettings(), breakAtCornersToolVersions);

			AddRemovePointsToolSettingsElement = new AtomicElement<Tools.Editing.AddRemovePointsToolSettings>(
				"_addRemovePointsToolSettings", () => new Tools.Editing.AddRemovePointsToolSettings(), addRemovePointsToolSettingsVersions);

			PointAtDistanceSettingsElement = new AtomicElement<Tools.Editing.PointAtDistanceToolSettings>(
				"_pointAtDistanceSettings", () => new Tools.Editing.PointAtDistanceToolSettings(), pointAtDistanceSettingsVersions);

			AlignToolSettingsElement = new AtomicElement<Tools.Editing.AlignToolSettings>(
				"_alignToolSettings", () => new Tools.Editing.AlignToolSettings(), alignToolSettingsVersions);

			AlignParallelToolSettingsElement = new AtomicElement<Tools.Editing.AlignParallelToolSettings>(
				"_alignParallelToolSettings", () => new Tools.Editing.AlignParallelToolSettings(), alignParallelToolSettingsVersions);

			LengthToolSettingsElement = new AtomicElement<Tools.Editing.LengthToolSettings>(
				"_lengthToolSettings", () => new Tools.Editing.LengthToolSettings(), lengthToolSettingsVersions);

			ExtendTrimToolSettingsElement = new AtomicElement<Tools.Editing.ExtendTrimToolSettings>(
				"_extendTrimToolSettings", () => new Tools.Editing.ExtendTrimToolSettings(), extendTrimToolSettingsVersions);

			// The legacy extend-trim element builds its default from the type in the
			// ExtendTrimLegacy namespace. Its name differs from the current extend-trim element by
			// the word "Legacy".
			ExtendTrimLegacyToolSettingsElement = new AtomicElement<Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings>(
				"_extendTrimLegacyToolSettings", () => new Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings(), extendTrimLegacyToolSettingsVersions);

			// This is the one plain default assigned in the second pass. Any value set for it in
			// the first pass would be overwritten here before its element reads it.
			UseAdvancedExtendTrimToolDefault = false;

			UseAdvancedExtendTrimToolElement = new AtomicElement<bool>(
				"_useAdvancedExtendTrimTool", UseAdvancedExtendTrimToolDefault, useAdvancedExtendTrimToolVersions);

			MirrorToolSettingsElement = new AtomicElement<Tools.Editing.MirrorToolSettings>(
				"_mirrorToolSettings", () => new Tools.Editing.MirrorToolSettings(), mirrorToolSettingsVersions);

			// The combine element constructs CombineEntitiesSettings, matching the type of its
			// array rather than the "CombineToolSettings" wording of its name.
			CombineToolSettingsElement = new AtomicElement<Tools.Actions.CombineEntitiesSettings>(
				"_combineToolSettings", () => new Tools.Actions.CombineEntitiesSettings(), combineToolSettingsVersions);

			MergeToolSettingsElement = new AtomicElement<Tools.Actions.MergeToolSettings>(
				"_mergeToolSettings", () => new Tools.Actions.MergeToolSettings(), mergeToolSettingsVersions);

			MoveToolSettingsElement = new AtomicElement<Tools.Actions.MoveToolSettings>(
				"_moveToolSettings", () => new Tools.Actions.MoveToolSettings(), moveToolSettingsVersions);

			RotateToolSettingsElement = new AtomicElement<Tools.Actions.RotateToolSettings>(
				"_rotateToolSettings", () => new Tools.Actions.RotateToolSettings(), rotateToolSettingsVersions);

			ScaleToolSettingsElement = new AtomicElement<Tools.Actions.ScaleToolSettings>(
				"_scaleToolSettings", () => new Tools.Actions.ScaleToolSettings(), scaleToolSettingsVersions);

			ThinToolSettingsElement = new AtomicElement<Tools.Actions.ThinToolSettings>(
				"_thinToolSettings", () => new Tools.Actions.ThinToolSettings(), thinToolSettingsVersions);

			CircleToPointToolSettingsElement = new AtomicElement<Tools.Actions.CircleToPointToolSettings>(
				"_circleToPointToolSettings", () => new Tools.Actions.CircleToPointToolSettings(), circleToPointToolSettingsVersions);

			DuplicateArrayToolSettingsElement = new AtomicElement<Tools.Actions.DuplicateArrayToolSettings>(
				"_duplicateArrayToolSettings", () => new Tools.Actions.DuplicateArrayToolSettings(), duplicateArrayToolSettingsVersions);

			DuplicateDeltaToolSettingsElement = new AtomicElement<Tools.Actions.DuplicateDeltaToolSettings>(
				"_duplicateDeltaToolSettings", () => new Tools.Actions.DuplicateDeltaToolSettings(), duplicateDeltaToolSettingsVersions);

			DuplicateOffsetToolSettingsElement = new AtomicElement<Tools.Actions.DuplicateOffsetToolSettings>(
				"_duplicateOffsetToolSettings", () => new Tools.Actions.DuplicateOffsetToolSettings(), duplicateOffsetToolSettingsVersions);

			DuplicatePolarArrayToolSettingsElement = new AtomicElement<Tools.Actions.DuplicatePolarArrayToolSettings>(
				"_duplicatePolarArrayToolSettings", () => new Tools.Actions.DuplicatePolarArrayToolSettings(), duplicatePolarArrayToolSettingsVersions);

			// Like their arrays, the seven unprefixed settings types get factory defaults of the
			// same form as the Tools-prefixed ones.
			ConvertToSplineToolSettingsElement = new AtomicElement<ConvertToSplineToolSettings>(
				"_convertToSplineToolSettings", () => new ConvertToSplineToolSettings(), convertToSplineToolSettingsVersions);

			ArcFitToolSettingsElement = new AtomicElement<ArcFitToolSettings>(
				"_arcFitToolSettings", () => new ArcFitToolSettings(), arcFitToolSettingsVersions);

			ArcOffsetToolSettingsElement = new AtomicElement<ArcOffsetToolSettings>(
				"_arcOffsetToolSettings", () => new ArcOffsetToolSettings(), arcOffsetToolSettingsVersions);

			ConvertToBezierToolSettingsElement = new AtomicElement<ConvertToBezierToolSettings>(
				"_convertToBezierToolSettings", () => new ConvertToBezierToolSettings(), convertToBezierToolSettingsVersions);

			BezierFitToolSettingsElement = new AtomicElement<BezierFitToolSettings>(
				"_bezierFitToolSettings", () => new BezierFitToolSettings(), bezierFitToolSettingsVersions);

			ArcFilletToolSettingsElement = new AtomicElement<ArcFilletToolSettings>(
				"_arcFilletToolSettings", () => new ArcFilletToolSettings(), arcFilletToolSettingsVersions);

			BezierFilletToolSettingsElement = new AtomicElement<BezierFilletToolSettings>(
				"_bezierFilletToolSettings", () => new BezierFilletToolSettings(), bezierFilletToolSettingsVersions);

			AngleGuideToolSettingsElement = new AtomicElement<Tools.Guides.AngleGuideToolSettings>(
				"_angleGuideToolSettings", () => new Tools.Guides.AngleGuideToolSettings(), angleGuideToolSettingsVersions);

			DistanceGuideToolSettingsElement = new AtomicElement<Tools.Guides.DistanceGuideToolSettings>(
				"_distanceGuideToolSettings", () => new Tools.Guides.DistanceGuideToolSettings(), distanceGuideToolSettingsVersions);

			TangentGuideToolSettingsElement = new AtomicElement<Tools.Guides.TangentGuideToolSettings>(
				"_tangentGuideToolSettings", () => new Tools.Guides.TangentGuideToolSettings(), tangentGuideToolSettingsVersions);

			// The plot priority element ends the factory-based elements. From here on, plain
			// values are passed directly until the grid color presets.
			PlotPriorityToolSettingsElement = new AtomicElement<Tools.Optimizing.PlotPriorityToolSettings>(
				"_plotPriorityToolSettings", () => new Tools.Optimizing.PlotPriorityToolSettings(), plotPriorityToolVersions);

			IsShowingGeometryPointSelectionPreviewElement = new AtomicElement<bool>(
				"_isShowingGeometryPointSelectionPreview", IsShowingGeometryPointSelectionPreviewDefault, isShowingGeometryPointSelectionPreviewVersions);

			// Background photo opacity receives its default of 100, the top of its range. Its
			// bounds are statics with no element of their own.
			BackgroundPhotoOpacityElement = new AtomicElement<double>(
				"_backgroundPhotoOpacity", BackgroundPhotoOpacityDefault, backgroundPhotoOpacityVersions);

			ElementHighlightSizeElement = new AtomicElement<float>(
				"_elementHighlightSize", ElementHighlightSizeDefault, elementHighlightSizeVersions);

			// Both dash elements are float-typed and take defaults of 6 and 2, within the shared 1
			// to 10 bounds.
			PerimeterStrokeDash1Element = new AtomicElement<float>(
				"_perimeterStrokeDash1", PerimeterStrokeDash1Default, perimeterStrokeDash1Versions);

			PerimeterStrokeDash2Element = new AtomicElement<float>(
				"_perimeterStrokeDash2", PerimeterStrokeDash2Default, perimeterStrokeDash2Versions);

			NewPatternRemoveEntitiesElement = new AtomicElement<bool>(
				"_newPatternRemoveEntities", NewPatternRemoveEntitiesDefault, newPatternRemoveEntitiesVersions);

			// The seam style element takes the enum default Extend by value.
			SeamStyleElement = new AtomicElement<SeamStyle>(
				"_seamStyle", SeamStyleDefault, seamStyleVersions);

			// Only the allowed duration default of 900 goes into this element; its 100 and 5000
			// bounds stay as statics.
			AllowedDurationCreatingIntersectionSnapPointsElement = new AtomicElement<double>(
				"_allowedDurationCreatingIntersectionSnapPoints", AllowedDurationCreatingIntersectionSnapPointsDefault, allowedDurationCreatingIntersectionSnapPointsVersions);

			IsCreatingSnapPointsFromElementIntersectionsElement = new AtomicElement<bool>(
				"_isCreatingSnapPointsFromElementIntersections", IsCreatingSnapPointsFromElementIntersectionsDefault, isCreatingSnapPointsFromElementIntersectionsVersions);

			IsCreatingSnapPointsFromGuideIntersectionsElement = new AtomicElement<bool>(
				"_isCreatingSnapPointsFromGuideIntersections", IsCreatingSnapPointsFromGuideIntersectionsDefault, isCreatingSnapPointsFromGuideIntersectionsVersions);

			IsCreatingTangentSnapPointsElement = new AtomicElement<bool>(
				"_isCreatingTangentSnapPoints", IsCreatingTangentSnapPointsDefault, isCreatingTangentSnapPointsVersions);

			IsCreatingTangentSnapPointsOnDistanceGuidesElement = new AtomicElement<bool>(
				"_isCreatingTangentSnapPointsOnDistanceGuides", IsCreatingTangentSnapPointsOnDistanceGuidesDefault, isCreatingTangentSnapPointsOnDistanceGuidesVersions);

			IsCreatingPerpendicularSnapPointsElement = new AtomicElement<bool>(
				"_isCreatingPerpendicularSnapPoints", IsCreatingPerpendicularSnapPointsDefault, isCreatingPerpendicularSnapPointsVersions);

			IsCreatingPerpendicularSnapPointsOnGuidesElement = new AtomicElement<bool>(
				"_isCreatingPerpendicularSnapPointsOnGuides", IsCreatingPerpendicularSnapPointsOnGuidesDefault, isCreatingPerpendicularSnapPointsOnGuidesVersions);

			IsAllowingSnappingToGuideCenterElement = new AtomicElement<bool>(
				"_isAllowingSnappingToGuideCenter", IsAllowingSnappingToGuideCenterDefault, isAllowingSnappingToGuideCenterVersions);

			IsAllowingSnappingToGuideLinesElement = new AtomicElement<bool>(
				"_isAllowingSnappingToGuideLines", IsAllowingSnappingToGuideLinesDefault, isAllowingSnappingToGuideLinesVersions);

			// The grid flag elements follow in the same order as their defaults in the first pass.
			// The order has no effect beyond readability, because each element refers only to its
			// own default and array.
			IsShowingGridElement = new AtomicElement<bool>(
				"_isShowingGrid", IsShowingGridDefault, isShowingGridVersions);

			IsShowingGridLabelsElement = new AtomicElement<bool>(
				"_isShowingGridLabels", IsShowingGridLabelsDefault, isShowingGridLabelsVersions);

			IsSnappingToGridElement = new AtomicElement<bool>(
				"_isSnappingToGrid", IsSnappingToGridDefault, isSnappingToGridVersions);

			IsHidingCentermarkWithGridElement = new AtomicElement<bool>(
				"_isHidingCentermarkWithGrid", IsHidingCentermarkWithGridDefault, isHidingCentermarkWithGridVersions);

			// This enum element captures the Exponential default assigned in the first pass.
			GridScalingModeElement = new AtomicElement<GridScalingFormulaType>(
				"_gridScalingMode", GridScalingModeDefault, gridScalingModeVersions);

			GridCellSpacingElement = new AtomicElement<double>(
				"_gridCellSpacing", GridCellSpacingDefault, gridCellSpacingVersions);

			IsGridCellSpacingMinimumElement = new AtomicElement<bool>(
				"_isGridCellSpacingMinimum", IsGridCellSpacingMinimumDefault, isGridCellSpacingMinimumVersions);

			// Only the chosen density, 2 by default, gets an element. The bounds and the density
			// map remain plain statics.
			GridDensityElement = new AtomicElement<int>(
				"_gridDensity", GridDensityDefault, gridDensityVersions);

			IsUsingAlternatingColorsOnGridRowsElement = new AtomicElement<bool>(
				"_isUsingAlternatingColorsOnGridRows", IsUsingAlternatingColorsOnGridRowsDefault, isUsingAlternatingColorsOnGridRowsVersions);

			IsUsingAlternatingColorsOnGridColumnsElement = new AtomicElement<bool>(
				"_isUsingAlternatingColorsOnGridColumns", IsUsingAlternatingColorsOnGridColumnsDefault, isUsingAlternatingColorsOnGridColumnsVersions);

			IsSwappingAlternatingColorsElement = new AtomicElement<bool>(
				"_isSwappingAlternatingColors", IsSwappingAlternatingColorsDefault, isSwappingAlternatingColorsVersions);

			IsUsingGridBackdropElement = new AtomicElement<bool>(
				"_isUsingGridBackdrop", IsUsingGridBackdropDefault, isUsingGridBackdropVersions);

			// Backdrop opacity is stored with a default of 60.
			GridBackdropOpacityElement = new AtomicElement<double>(
				"_gridBackdropOpacity", GridBackdropOpacityDefault, gridBackdropOpacityVersions);

			// The font family element takes the string default; the font size element after it
			// takes 12.
			GridFontFamilyNameElement = new AtomicElement<string>(
				"_gridFontFamilyName", GridFontFamilyNameDefault, gridFontFamilyNameVersions);

			GridFontSizeElement = new AtomicElement<float>(
				"_gridFontSize", GridFontSizeDefault, gridFontSizeVersions);

			// The default preset list comes from GridColorPresetsDefault through a factory, so each
			// use can get its own list instead of sharing one.
			GridColorPresetsElement = new AtomicElement<List<GridColorPresetSettings>>(
				"_gridColorPresets", () => GridColorPresetsDefault, gridColorPresetsVersions);

			// The selected preset index is stored as its own int element with a default of 0.
			SelectedGridColorPresetElement = new AtomicElement<int>(
				"_selectedGridColorPreset", SelectedGridColorPresetDefault, selectedGridColorPresetVersions);

			// Radial delta and divisor elements take the defaults 0.7853981633974483 and 2 from
			// the first pass.
			RadialSnappingDeltaElement = new AtomicElement<double>(
				"_radialSnappingDelta", RadialSnappingDeltaDefault, radialSnappingDeltaVersions);

			RadialSnappingMultiplierDivisorElement = new AtomicElement<double>(
				"_radialSnappingMultiplierDivisor", RadialSnappingMultiplierDivisorDefault, radialSnappingMultiplierDivisorVersions);

			// The rotation snapping flag and its delta are separate elements. The delta's default
			// comes from the ToRadians call above, evaluated before this point.
			IsRotationSnappingElement = new AtomicElement<bool>(
				"_isRotationSnapping", IsRotationSnappingDefault, isRotationSnappingVersions);

			RotationSnappingDeltaElement = new AtomicElement<double>(
				"_rotationSnappingDelta", RotationSnappingDeltaDefault, rotationSnappingDeltaVersions);

			// Each last-used reference defaults to the Last…Default reference of its entity type:
			// point, line, text and barcode in turn.
			LastPointEntityPlottingToolReferenceElement = new AtomicElement<ToolReference>(
				"_lastPointEntityPlottingToolReference", () => LastPointEntityPlottingToolReferenceDefault, lastPointEntityPlottingToolReferenceVersions);

			// The continuous, text and barcode references follow the same lambda pattern as the
			// point reference, each reading its own Last…Default member when invoked.
			LastContinuousEntityPlottingToolReferenceElement = new AtomicElement<ToolReference>(
				"_lastContinuousEntityPlottingToolReference", () => LastContinuousEntityPlottingToolReferenceDefault, lastContinuousEntityPlottingToolReferenceVersions);

			LastTextEntityPlottingToolReferenceElement = new AtomicElement<ToolReference>(
				"_lastTextEntityPlottingToolReference", () => LastTextEntityPlottingToolReferenceDefault, lastTextEntityPlottingToolReferenceVersions);

			LastBarcodeEntityPlottingToolReferenceElement = new AtomicElement<ToolReference>(
				"_lastBarcodeEntityPlottingToolReference", () => LastBarcodeEntityPlottingToolReferenceDefault, lastBarcodeEntityPlottingToolReferenceVersions);

			// The sort name element captures the nameof result from the first pass, and the sort
			// direction element after it captures Ascending.
			ElementExplorerSortNameElement = new AtomicElement<string>(
				"_elementExplorerSortName", ElementExplorerSortNameDefault, elementExplorerSortNameVersions);

			ElementExplorerSortDirectionElement = new AtomicElement<ListSortDirection>(
				"_elementExplorerSortDirection", ElementExplorerSortDirectionDefault, elementExplorerSortDirectionVersions);

			KeepElementsHighlightedWhenSelectedElement = new AtomicElement<bool>(
				"_keepElementsHighlightedWhenSelected", KeepElementsHighlightedWhenSelectedDefault, keepElementsHighlightedWhenSelectedVersions);

			// Point size is stored through its enum element with Medium as the default.
			PointSizeElement = new AtomicElement<PointSize>(
				"_pointSize", PointSizeDefault, pointSizeVersions);

			IsShowingSnapPointDetectionRadiusElement = new AtomicElement<bool>(
				"_isShowingSnapPointDetectionRadius", IsShowingSnapPointDetectionRadiusDefault, isShowingSnapPointDetectionRadiusVersions);

			// The detection radius element captures the minimum value, 100, as its default; the 25
			// step stays a static.
			SnapPointDetectionRadiusElement = new AtomicElement<double>(
				"_snapPointDetectionRadius", SnapPointDetectionRadiusDefault, snapPointDetectionRadiusVersions);

			// The snap distance element takes a default of 30, inside its MinimumWindowSize to 100
			// range.
			SnapDistanceElement = new AtomicElement<double>(
				"_snapDistance", SnapDistanceDefault, snapDistanceVersions);

			IsCreatingOriginalsElement = new AtomicElement<bool>(
				"_isCreatingOriginals", IsCreatingOriginalsDefault, isCreatingOriginalsVersions);

			IsShowingSelectionCenterPointElement = new AtomicElement<bool>(
				"_isShowingSelectionCenterPoint", IsShowingSelectionCenterPointDefault, isShowingSelectionCenterPointVersions);

			IsPreventingCreateOnMouseDownElement = new AtomicElement<bool>(
				"_isPreventingCreateOnMouseDown", IsPreventingCreateOnMouseDownDefault, isPreventingCreateOnMouseDownVersions);

			IsRotatingBackgroundImageInRotateActionElement = new AtomicElement<bool>(
				"_isRotatingBackgroundImageInRotateAction", IsRotatingBackgroundImageInRotateActionDefault, isRotatingBackgroundImageInRotateActionVersions);

			IsPatternCollectionTileLayoutElement = new AtomicElement<bool>(
				"_isPatternCollectionTileLayout", IsPatternCollectionTileLayoutDefault, isPatternCollectionTileLayoutVersions);

			// The column visibility elements follow. The register marker element's name string
			// uses "Marker" while its property uses "Markers", so both spellings appear for that
			// setting.
			IsShowingDetailsColumnElement = new AtomicElement<bool>(
				"_isShowingDetailsColumn", IsShowingDetailsColumnDefault, isShowingDetailsColumnVersions);

			IsShowingSeamToolColumnElement = new AtomicElement<bool>(
				"_isShowingSeamToolColumn", IsShowingSeamToolColumnDefault, isShowingSeamToolColumnVersions);

			IsShowingSeamWidthColumnElement = new AtomicElement<bool>(
				"_isShowingSeamWidthColumn", IsShowingSeamWidthColumnDefault, isShowingSeamWidthColumnVersions);

			IsShowingNotchesColumnElement = new AtomicElement<bool>(
				"_isShowingNotchesColumn", IsShowingNotchesColumnDefault, isShowingNotchesColumnVersions);

			IsShowingAnchorsColumnElement = new AtomicElement<bool>(
				"_isShowingAnchorsColumn", IsShowingAnchorsColumnDefault, isShowingAnchorsColumnVersions);

			IsShowingAlignmentColumnElement = new AtomicElement<bool>(
				"_isShowingAlignmentColumn", IsShowingAlignmentColumnDefault, isShowingAlignmentColumnVersions);

			IsShowingRegisterMarkersColumnElement = new AtomicElement<bool>(
				"_isShowingRegisterMarkerColumn", IsShowingRegisterMarkerColumnDefault, isShowingRegisterMarkerColumnVersions);

			IsShowingGroupedColumnElement = new AtomicElement<bool>(
				"_isShowingGroupedColumn", IsShowingGroupedColumnDefault, isShowingGroupedColumnVersions);

			IsShowingPriorityColumnElement = new AtomicElement<bool>(
				"_isShowingPriorityColumn", IsShowingPriorityColumnDefault, isShowingPriorityColumnVersions);

			IsShowingPerimeterColumnElement = new AtomicElement<bool>(
				"_isShowingPerimeterColumn", IsShowingPerimeterColumnDefault, isShowingPerimeterColumnVersions);

			IsShowingPerimeterExcludeColumnElement = new AtomicElement<bool>(
				"_isShowingPerimeterExcludeColumn", IsShowingPerimeterExcludeColumnDefault, isShowingPerimeterExcludeColumnVersions);

			// The freehand notch element is the last one built, so every static this constructor
			// sets is in place once it returns.
			IsCreatingSingleNotchesFreehandElement = new AtomicElement<bool>(
				"_isCreatingSingleNotchesFreehand", IsCreatingSingleNotchesFreehandDefault, isCreatingSingleNotchesFreehandVersions);
		}

		#endregion
	}
}
