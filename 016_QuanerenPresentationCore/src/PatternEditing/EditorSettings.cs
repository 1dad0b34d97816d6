/*
 * Gathers the pattern editor's preferences into one object. It holds an owned settings instance
 * for each editing tool, the selector and the guides, plus editor-wide values for snapping,
 * background opacity, part history and drawing sizes. Each persisted value has a public static
 * AtomicElement that names its private field, says how its default is produced and lists numbered
 * AtomicVersion entries, each an XML constant with a reader and a builder. Assigning
 * SettingsSource hands one source to the base class and then to every tool's settings. AllSettings
 * yields those tool objects in a fixed order, and Categories and GetSettings<T> enumerate it again
 * on every call.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.Part;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;



namespace Quaneren.Presentation.Core.PatternEditing
{
	/// <summary>
	/// Derives from SettingsBase and implements IEditorSettings. From the base it inherits the
	/// SettingsSource property overridden below and the Set method called by the persisted
	/// properties.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class EditorSettings : SettingsBase, IEditorSettings
	{
		/// <summary>
		/// Descriptor for the selector's settings. The first argument matches the private field
		/// _selectorSettings, and the factory calls SelectorSettingsDefault. The single version 1
		/// entry ties the V0001 XML constant to a reader that builds the object and a builder that
		/// writes its element. SelectorSettingsDefault builds a new instance on each read, so each
		/// call of the factory yields a separate object rather than one shared default. The tool
		/// descriptors that follow repeat this shape; only the type, field name, constant and
		/// reader/builder pair change.
		/// </summary>
		public static readonly AtomicElement<SelectorSettings> SelectorSettingsElement = new AtomicElement<SelectorSettings>(
			@"_selectorSettings",
			() => SelectorSettingsDefault,
			new AtomicVersion<SelectorSettings>(1, EditorSettingsXmlConstants.V0001.SelectorSettings, SelectorSettingsXmlReader.BuildObject, SelectorSettingsXmlBuilder.BuildElement)
		);
		
		/// <summary>
		/// ToolSettings is written with its namespace because several namespaces imported above
		/// each define a class named ToolSettings. An unqualified ToolSettings would therefore be
		/// ambiguous and fail to compile.
		/// </summary>
		public static readonly AtomicElement<Tools.Creation.Points.ToolSettings> CreatePointSettingsElement = new AtomicElement<Tools.Creation.Points.ToolSettings>(
			@"_createPointSettings",
			() => CreatePointSettingsDefault,
			new AtomicVersion<Tools.Creation.Points.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreatePointSettings, Tools.Creation.Points.ToolSettingsXmlReader.BuildObject, Tools.Creation.Points.ToolSettingsXmlBuilder.BuildElement)
		);
		
		public static readonly AtomicElement<Tools.Creation.Polygons.Polygon.ToolSettings> CreatePolygonSettingsElement = new AtomicElement<Tools.Creation.Polygons.Polygon.ToolSettings>(
			@"_createPolygonSettings",
			() => CreatePolygonSettingsDefault,
			new AtomicVersion<Tools.Creation.Polygons.Polygon.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreatePolygonSettings, Tools.Creation.Polygons.Polygon.ToolSettingsXmlReader.BuildObject, Tools.Creation.Polygons.Polygon.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Creation.Polygons.Rectangle.ToolSettings> CreateRectangleSettingsElement = new AtomicElement<Tools.Creation.Polygons.Rectangle.ToolSettings>(
			@"_createRectangleSettings",
			() => CreateRectangleSettingsDefault,
			new AtomicVersion<Tools.Creation.Polygons.Rectangle.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateRectangleSettings, Tools.Creation.Polygons.Rectangle.ToolSettingsXmlReader.BuildObject, Tools.Creation.Polygons.Rectangle.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Creation.Texts.Text.ToolSettings> CreateTextSettingsElement = new AtomicElement<Tools.Creation.Texts.Text.ToolSettings>(
			@"_createTextSettings",
			() => CreateTextSettingsDefault,
			new AtomicVersion<Tools.Creation.Texts.Text.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateTextSettings, Tools.Creation.Texts.Text.ToolSettingsXmlReader.BuildObject, Tools.Creation.Texts.Text.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Creation.Texts.Barcode.ToolSettings> CreateBarcodeSettingsElement = new AtomicElement<Tools.Creation.Texts.Barcode.ToolSettings>(
			@"_createBarcodeSettings",
			() => CreateBarcodeSettingsDefault,
			new AtomicVersion<Tools.Creation.Texts.Barcode.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateBarcodeSettings, Tools.Creation.Texts.Barcode.ToolSettingsXmlReader.BuildObject, Tools.Creation.Texts.Barcode.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// Anchors come before notches here and in the fields. The SettingsSource setter and
		/// AllSettings list notches first, and AllSettings is the order that GetSettings&lt;T&gt;
		/// and Categories see.
		/// </summary>
		public static readonly AtomicElement<Tools.Creation.Anchors.ToolSettings> CreateAnchorSettingsElement = new AtomicElement<Tools.Creation.Anchors.ToolSettings>(
			@"_createAnchorSettings",
			() => CreateAnchorSettingsDefault,
			new AtomicVersion<Tools.Creation.Anchors.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateAnchorSettings, Tools.Creation.Anchors.ToolSettingsXmlReader.BuildObject, Tools.Creation.Anchors.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// Plain notches and evenly spaced notches are separate descriptors with separate fields
		/// and XML constants. Each keeps its own values, even though one namespace sits inside the
		/// other.
		/// </summary>
		public static readonly AtomicElement<Tools.Creation.Notches.ToolSettings> CreateNotchSettingsElement = new AtomicElement<Tools.Creation.Notches.ToolSettings>(
			@"_createNotchSettings",
			() => CreateNotchSettingsDefault,
			new AtomicVersion<Tools.Creation.Notches.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateNotchSettings, Tools.Creation.Notches.ToolSettingsXmlReader.BuildObject, Tools.Creation.Notches.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Creation.Notches.EvenlySpaced.ToolSettings> CreateNotchesEvenlySpacedSettingsElement = new AtomicElement<Tools.Creation.Notches.EvenlySpaced.ToolSettings>(
			@"_createNotchesEvenlySpacedSettings",
			() => CreateNotchesEvenlySpacedSettingsDefault,
			new AtomicVersion<Tools.Creation.Notches.EvenlySpaced.ToolSettings>(1, EditorSettingsXmlConstants.V0001.CreateNotchesEvenlySpacedSettings, Tools.Creation.Notches.EvenlySpaced.ToolSettingsXmlReader.BuildObject, Tools.Creation.Notches.EvenlySpaced.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Editing.Points.PointAtDistance.ToolSettings> EditPointAtDistanceSettingsElement = new AtomicElement<Tools.Editing.Points.PointAtDistance.ToolSettings>(
			@"_editPointAtDistanceSettings",
			() => EditPointAtDistanceSettingsDefault,
			new AtomicVersion<Tools.Editing.Points.PointAtDistance.ToolSettings>(1, EditorSettingsXmlConstants.V0001.EditPointAtDistanceSettings, Tools.Editing.Points.PointAtDistance.ToolSettingsXmlReader.BuildObject, Tools.Editing.Points.PointAtDistance.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Editing.Length.ToolSettings> EditLengthSettingsElement = new AtomicElement<Tools.Editing.Length.ToolSettings>(
			@"_editLengthSettings",
			() => EditLengthSettingsDefault,
			new AtomicVersion<Tools.Editing.Length.ToolSettings>(1, EditorSettingsXmlConstants.V0001.EditLengthSettings, Tools.Editing.Length.ToolSettingsXmlReader.BuildObject, Tools.Editing.Length.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// From here the XML constants carry a plural Actions prefix, while the field names use the
		/// singular _action prefix. The string and the constant are written out independently, so
		/// neither can be derived from the other when a descriptor is added.
		/// </summary>
		public static readonly AtomicElement<Tools.Actions.Move.ToolSettings> ActionMoveSettingsElement = new AtomicElement<Tools.Actions.Move.ToolSettings>(
			@"_actionMoveSettings",
			() => ActionMoveSettingsDefault,
			new AtomicVersion<Tools.Actions.Move.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsMoveSettings, Tools.Actions.Move.ToolSettingsXmlReader.BuildObject, Tools.Actions.Move.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Actions.Rotate.ToolSettings> ActionRotateSettingsElement = new AtomicElement<Tools.Actions.Rotate.ToolSettings>(
			@"_actionRotateSettings",
			() => ActionRotateSettingsDefault,
			new AtomicVersion<Tools.Actions.Rotate.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsRotateSettings, Tools.Actions.Rotate.ToolSettingsXmlReader.BuildObject, Tools.Actions.Rotate.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Actions.Scale.ToolSettings> ActionScaleSettingsElement = new AtomicElement<Tools.Actions.Scale.ToolSettings>(
			@"_actionScaleSettings",
			() => ActionScaleSettingsDefault,
			new AtomicVersion<Tools.Actions.Scale.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsScaleSettings, Tools.Actions.Scale.ToolSettingsXmlReader.BuildObject, Tools.Actions.Scale.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Actions.Thin.ToolSettings> ActionThinSettingsElement = new AtomicElement<Tools.Actions.Thin.ToolSettings>(
			@"_actionThinSettings",
			() => ActionThinSettingsDefault,
			new AtomicVersion<Tools.Actions.Thin.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsThinSettings, Tools.Actions.Thin.ToolSettingsXmlReader.BuildObject, Tools.Actions.Thin.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Actions.CircleToPoint.ToolSettings> ActionCircleToPointSettingsElement = new AtomicElement<Tools.Actions.CircleToPoint.ToolSettings>(
			@"_actionCircleToPointSettings",
			() => ActionCircleToPointSettingsDefault,
			new AtomicVersion<Tools.Actions.CircleToPoint.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsCircleToPointSettings, Tools.Actions.CircleToPoint.ToolSettingsXmlReader.BuildObject, Tools.Actions.CircleToPoint.ToolSettingsXmlBuilder.BuildElement)
		);
		
		public static readonly AtomicElement<Tools.Actions.Merge.ToolSettings> ActionMergeSettingsElement = new AtomicElement<Tools.Actions.Merge.ToolSettings>(
			@"_actionMergeSettings",
			() => ActionMergeSettingsDefault,
			new AtomicVersion<Tools.Actions.Merge.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ActionsMergeSettings, Tools.Actions.Merge.ToolSettingsXmlReader.BuildObject, Tools.Actions.Merge.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// Duplicate is the one action whose stored type is ConsolidatedSettings rather than a
		/// ToolSettings, with its own reader and builder pair. Like every other child, it is asked
		/// for GetChildSettings&lt;T&gt; when no child's exact type is T.
		/// </summary>
		public static readonly AtomicElement<Tools.Actions.Duplicate.ConsolidatedSettings> ActionDuplicateSettingsElement = new AtomicElement<Tools.Actions.Duplicate.ConsolidatedSettings>(
			@"_actionDuplicateSettings",
			() => ActionDuplicateSettingsDefault,
			new AtomicVersion<Tools.Actions.Duplicate.ConsolidatedSettings>(1, EditorSettingsXmlConstants.V0001.ActionsDuplicateSettings, Tools.Actions.Duplicate.ConsolidatedSettingsXmlReader.BuildObject, Tools.Actions.Duplicate.ConsolidatedSettingsXmlBuilder.BuildElement)
		);
		
		/// <summary>
		/// The four Replace descriptors use the same single-version shape. Their order here matches
		/// the order of the fields, the setter and AllSettings.
		/// </summary>
		public static readonly AtomicElement<Tools.Replace.Spline.ToolSettings> ReplaceSplineSettingsElement = new AtomicElement<Tools.Replace.Spline.ToolSettings>(
			@"_replaceSplineSettings",
			() => ReplaceSplineSettingsDefault,
			new AtomicVersion<Tools.Replace.Spline.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ReplaceSplineSettings, Tools.Replace.Spline.ToolSettingsXmlReader.BuildObject, Tools.Replace.Spline.ToolSettingsXmlBuilder.BuildElement)
		);
		
		public static readonly AtomicElement<Tools.Replace.Arc.Offset.ToolSettings> ReplaceArcOffsetSettingsElement = new AtomicElement<Tools.Replace.Arc.Offset.ToolSettings>(
			@"_replaceArcOffsetSettings",
			() => ReplaceArcOffsetSettingsDefault,
			new AtomicVersion<Tools.Replace.Arc.Offset.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ReplaceArcOffsetSettings, Tools.Replace.Arc.Offset.ToolSettingsXmlReader.BuildObject, Tools.Replace.Arc.Offset.ToolSettingsXmlBuilder.BuildElement)
		);
		
		public static readonly AtomicElement<Tools.Replace.Bezier.Fit.ToolSettings> ReplaceBezierFitSettingsElement = new AtomicElement<Tools.Replace.Bezier.Fit.ToolSettings>(
			@"_replaceBezierFitSettings",
			() => ReplaceBezierFitSettingsDefault,
			new AtomicVersion<Tools.Replace.Bezier.Fit.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ReplaceBezierFitSettings, Tools.Replace.Bezier.Fit.ToolSettingsXmlReader.BuildObject, Tools.Replace.Bezier.Fit.ToolSettingsXmlBuilder.BuildElement)
		);
		
		public static readonly AtomicElement<Tools.Replace.Arc.Fillet.ToolSettings> ReplaceArcFilletSettingsElement = new AtomicElement<Tools.Replace.Arc.Fillet.ToolSettings>(
			@"_replaceArcFilletSettings",
			() => ReplaceArcFilletSettingsDefault,
			new AtomicVersion<Tools.Replace.Arc.Fillet.ToolSettings>(1, EditorSettingsXmlConstants.V0001.ReplaceArcFilletSettings, Tools.Replace.Arc.Fillet.ToolSettingsXmlReader.BuildObject, Tools.Replace.Arc.Fillet.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// The guide descriptors come last. The fields, the setter and AllSettings also end with
		/// them, in the order angle, tangent, distance.
		/// </summary>
		public static readonly AtomicElement<Tools.Guides.AngleGuide.ToolSettings> AngleGuideSettingsElement = new AtomicElement<Tools.Guides.AngleGuide.ToolSettings>(
			@"_angleGuideSettings",
			() => AngleGuideSettingsDefault,
			new AtomicVersion<Tools.Guides.AngleGuide.ToolSettings>(1, EditorSettingsXmlConstants.V0001.AngleGuideSettings, Tools.Guides.AngleGuide.ToolSettingsXmlReader.BuildObject, Tools.Guides.AngleGuide.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Guides.TangentGuide.ToolSettings> TangentGuideSettingsElement = new AtomicElement<Tools.Guides.TangentGuide.ToolSettings>(
			@"_tangentGuideSettings",
			() => TangentGuideSettingsDefault,
			new AtomicVersion<Tools.Guides.TangentGuide.ToolSettings>(1, EditorSettingsXmlConstants.V0001.TangentGuideSettings, Tools.Guides.TangentGuide.ToolSettingsXmlReader.BuildObject, Tools.Guides.TangentGuide.ToolSettingsXmlBuilder.BuildElement)
		);

		public static readonly AtomicElement<Tools.Guides.DistanceGuide.ToolSettings> DistanceGuideSettingsElement = new AtomicElement<Tools.Guides.DistanceGuide.ToolSettings>(
			@"_distanceGuideSettings",
			() => DistanceGuideSettingsDefault,
			new AtomicVersion<Tools.Guides.DistanceGuide.ToolSettings>(1, EditorSettingsXmlConstants.V0001.DistanceGuideSettings, Tools.Guides.DistanceGuide.ToolSettingsXmlReader.BuildObject, Tools.Guides.DistanceGuide.ToolSettingsXmlBuilder.BuildElement)
		);

		/// <summary>
		/// Each field takes its own new instance from the matching Default property. Because the
		/// fields are readonly, no field can be swapped for another object after construction. Tool
		/// settings therefore change in place on these instances, and the SettingsSource fan-out
		/// and AllSettings always reach the same objects.
		/// </summary>
		private readonly SelectorSettings _selectorSettings = SelectorSettingsDefault;
		private readonly Tools.Creation.Points.ToolSettings _createPointSettings = CreatePointSettingsDefault;
		private readonly Tools.Creation.Polygons.Polygon.ToolSettings _createPolygonSettings = CreatePolygonSettingsDefault;
		private readonly Tools.Creation.Polygons.Rectangle.ToolSettings _createRectangleSettings = CreateRectangleSettingsDefault;
		private readonly Tools.Creation.Texts.Text.ToolSettings _createTextSettings = CreateTextSettingsDefault;
		private readonly Tools.Creation.Texts.Barcode.ToolSettings _createBarcodeSettings = CreateBarcodeSettingsDefault;
		private readonly Tools.Creation.Anchors.ToolSettings _createAnchorSettings = CreateAnchorSettingsDefault;
		private readonly Tools.Creation.Notches.ToolSettings _createNotchSettings = CreateNotchSettingsDefault;
		private readonly Tools.Creation.Notches.EvenlySpaced.ToolSettings _createNotchesEvenlySpacedSettings = CreateNotchesEvenlySpacedSettingsDefault;
		private readonly Tools.Editing.Points.PointAtDistance.ToolSettings _editPointAtDistanceSettings = EditPointAtDistanceSettingsDefault;
		private readonly Tools.Editing.Length.ToolSettings _editLengthSettings = EditLengthSettingsDefault;
		private readonly Tools.Actions.Move.ToolSettings _actionMoveSettings = ActionMoveSettingsDefault;
		private readonly Tools.Actions.Rotate.ToolSettings _actionRotateSettings = ActionRotateSettingsDefault;
		private readonly Tools.Actions.Scale.ToolSettings _actionScaleSettings = ActionScaleSettingsDefault;
		private readonly Tools.Actions.Thin.ToolSettings _actionThinSettings = ActionThinSettingsDefault;
		private readonly Tools.Actions.CircleToPoint.ToolSettings _actionCircleToPointSettings = ActionCircleToPointSettingsDefault;
		private readonly Tools.Actions.Merge.ToolSettings _actionMergeSettings = ActionMergeSettingsDefault;
		private readonly Tools.Actions.Duplicate.ConsolidatedSettings _actionDuplicateSettings = ActionDuplicateSettingsDefault;
		private readonly Tools.Replace.Spline.ToolSettings _replaceSplineSettings = ReplaceSplineSettingsDefault;
		private readonly Tools.Replace.Arc.Offset.ToolSettings _replaceArcOffsetSettings = ReplaceArcOffsetSettingsDefault;
		private readonly Tools.Replace.Bezier.Fit.ToolSettings _replaceBezierFitSettings = ReplaceBezierFitSettingsDefault;
		private readonly Tools.Replace.Arc.Fillet.ToolSettings _replaceArcFilletSettings = ReplaceArcFilletSettingsDefault;
		private readonly Tools.Guides.AngleGuide.ToolSettings _angleGuideSettings = AngleGuideSettingsDefault;
		private readonly Tools.Guides.TangentGuide.ToolSettings _tangentGuideSettings = TangentGuideSettingsDefault;
		private readonly Tools.Guides.DistanceGuide.ToolSettings _distanceGuideSettings = DistanceGuideSettingsDefault;

		/// <summary>
		/// Overrides the base property so that one assignment reaches every owned tool settings
		/// object. The getter reads only the base value and never consults the children.
		/// </summary>
		public override IPresentationSettingsSource SettingsSource
		{
			get => base.SettingsSource;
			set
			{
				// The base is assigned first, then the twenty-five children. A tool settings field
				// added to the class but not to this list keeps whatever source it had before.
				// AllSettings does nothing to detect that.
				base.SettingsSource = value;
				_selectorSettings.SettingsSource = value;
				_createPointSettings.SettingsSource = value;
				_createPolygonSettings.SettingsSource = value;
				_createRectangleSettings.SettingsSource = value;
				_createTextSettings.SettingsSource = value;
				_createBarcodeSettings.SettingsSource = value;
				_createNotchSettings.SettingsSource = value;
				_createAnchorSettings.SettingsSource = value;
				_createNotchesEvenlySpacedSettings.SettingsSource = value;
				_editPointAtDistanceSettings.SettingsSource = value;
				_editLengthSettings.SettingsSource = value;
				_actionMoveSettings.SettingsSource = value;
				_actionRotateSettings.SettingsSource = value;
				_actionScaleSettings.SettingsSource = value;
				_actionThinSettings.SettingsSource = value;
				_actionCircleToPointSettings.SettingsSource = value;
				_actionMergeSettings.SettingsSource = value;
				_actionDuplicateSettings.SettingsSource = value;
				_replaceSplineSettings.SettingsSource = value;
				_replaceArcOffsetSettings.SettingsSource = value;
				_replaceBezierFitSettings.SettingsSource = value;
				_replaceArcFilletSettings.SettingsSource = value;
				_angleGuideSettings.SettingsSource = value;
				_tangentGuideSettings.SettingsSource = value;
				_distanceGuideSettings.SettingsSource = value;
			}
		}

		/// <summary>
		/// An iterator property. Each enumeration runs the body again from the top and yields the
		/// same twenty-five instances in the same order. Callers never see a stored list and cannot
		/// add or remove entries through it. Nothing is filtered; every field is returned typed as
		/// IEditorToolSettings.
		/// </summary>
		public IEnumerable<IEditorToolSettings> AllSettings
		{
			get
			{
				// GetSettings<T> searches in this order, so where more than one child could
				// answer, the one yielded earlier wins. For example,
				// GetSettings<Tools.Actions.Move.ToolSettings>() stops at the twelfth yield, after
				// selector, the eight creation tools and the two editing tools.
				yield return _selectorSettings;
				yield return _createPointSettings;
				yield return _createPolygonSettings;
				yield return _createRectangleSettings;
				yield return _createTextSettings;
				yield return _createBarcodeSettings;
				yield return _createNotchSettings;
				yield return _createAnchorSettings;
				yield return _createNotchesEvenlySpacedSettings;
				yield return _editPointAtDistanceSettings;
				yield return _editLengthSettings;
				yield return _actionMoveSettings;
				yield return _actionRotateSettings;
				yield return _actionScaleSettings;
				yield return _actionThinSettings;
				yield return _actionCircleToPointSettings;
				yield return _actionMergeSettings;
				yield return _actionDuplicateSettings;
				yield return _replaceSplineSettings;
				yield return _replaceArcOffsetSettings;
				yield return _replaceBezierFitSettings;
				yield return _replaceArcFilletSettings;
				yield return _angleGuideSettings;
				yield return _tangentGuideSettings;
				yield return _distanceGuideSettings;
			}
		}

		/// <summary>
		/// Keeps only children that derive from Tools.ToolSettingsBase, reads each one's Category
		/// and drops repeats, so tools sharing a category contribute one entry. A child outside
		/// that base type contributes nothing. The query is lazy and is rebuilt from AllSettings
		/// each time it is enumerated.
		/// </summary>
		public IEnumerable<string> Categories => AllSettings.OfType<Tools.ToolSettingsBase>().Select(s => s.Category).Distinct();

		/// <summary>
		/// Looks up settings by type in up to two passes over AllSettings. It returns null when
		/// neither pass finds a match, so callers must handle a null result.
		/// </summary>
		public T GetSettings<T>() where T : class
		{
			// The first pass compares runtime types exactly. Asking for a base class or interface
			// of a child never matches here, even though the object would be assignable. The
			// is-pattern both rejects the null that FirstOrDefault gives when nothing matches and
			// supplies the typed result.
			if(AllSettings.FirstOrDefault(s => s.GetType() == typeof(T)) is T result)
			{
				return result;
			}

			// In the second pass, each child is asked in yield order for GetChildSettings<T>, and
			// the first non-null answer is taken. Select and FirstOrDefault are lazy, so children
			// after the one that answers are never asked.
			result = AllSettings
				.Select(s => s.GetChildSettings<T>())
				.FirstOrDefault(s => s != null);

			return result;
		}

		/// <summary>
		/// The plotting tool and its reference are two independent auto-properties. Nothing in this
		/// class keeps one in step with the other, and neither has a descriptor here.
		/// </summary>
		public Quaneren.Core.Plotting.Tool DefaultPlottingTool { get; set; }
		public ToolReference DefaultPlottingToolReference { get; set; }
		public bool IsShowingGeometryPointSelectionPreview { get; set; }
		/// <summary>
		/// Each Default property below is an expression body that constructs a new object on every
		/// read, never a cached instance. The fields above call it once each at construction, and
		/// the descriptors' factories call it whenever they need a default.
		/// </summary>
		public static SelectorSettings SelectorSettingsDefault => new SelectorSettings();
		/// <summary>
		/// A read-only accessor that returns the owned instance itself, not a copy. Changes made
		/// through it change this settings object.
		/// </summary>
		public SelectorSettings SelectorSettings => _selectorSettings;

		public static Tools.Creation.Points.ToolSettings CreatePointSettingsDefault => new Tools.Creation.Points.ToolSettings();
		public Tools.Creation.Points.ToolSettings CreatePointSettings => _createPointSettings;

		/// <summary>
		/// Spelled with the full namespace, while other members use the shorter Tools. prefix. Both
		/// forms name the same type, because Tools resolves from this class's own namespace.
		/// </summary>
		public static Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon.ToolSettings CreatePolygonSettingsDefault => new Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon.ToolSettings();
		public Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon.ToolSettings CreatePolygonSettings => _createPolygonSettings;

		public static Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle.ToolSettings CreateRectangleSettingsDefault => new Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle.ToolSettings();
		public Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle.ToolSettings CreateRectangleSettings => _createRectangleSettings;

		public static Tools.Creation.Texts.Text.ToolSettings CreateTextSettingsDefault => new Tools.Creation.Texts.Text.ToolSettings();
		public Tools.Creation.Texts.Text.ToolSettings CreateTextSettings => _createTextSettings;

		public static Tools.Creation.Texts.Barcode.ToolSettings CreateBarcodeSettingsDefault => new Tools.Creation.Texts.Barcode.ToolSettings();
		public Tools.Creation.Texts.Barcode.ToolSettings CreateBarcodeSettings => _createBarcodeSettings;

		public static Tools.Creation.Anchors.ToolSettings CreateAnchorSettingsDefault => new Tools.Creation.Anchors.ToolSettings();
		public Tools.Creation.Anchors.ToolSettings CreateAnchorSettings => _createAnchorSettings;

		public static Tools.Creation.Notches.ToolSettings CreateNotchSettingsDefault => new Tools.Creation.Notches.ToolSettings();
		public Tools.Creation.Notches.ToolSettings CreateNotchSettings => _createNotchSettings;

		public static Tools.Creation.Notches.EvenlySpaced.ToolSettings CreateNotchesEvenlySpacedSettingsDefault =>
			new Tools.Creation.Notches.EvenlySpaced.ToolSettings();
		public Tools.Creation.Notches.EvenlySpaced.ToolSettings CreateNotchesEvenlySpacedSettings => _createNotchesEvenlySpacedSettings;

		public static Tools.Editing.Points.PointAtDistance.ToolSettings EditPointAtDistanceSettingsDefault =>
			new Tools.Editing.Points.PointAtDistance.ToolSettings();
		public Tools.Editing.Points.PointAtDistance.ToolSettings EditPointAtDistanceSettings => _editPointAtDistanceSettings;

		public static Tools.Editing.Length.ToolSettings EditLengthSettingsDefault =>
			new Tools.Editing.Length.ToolSettings();
		public Tools.Editing.Length.ToolSettings EditLengthSettings => _editLengthSettings;

		public static Tools.Actions.Move.ToolSettings ActionMoveSettingsDefault => new Tools.Actions.Move.ToolSettings();
		public Tools.Actions.Move.ToolSettings ActionMoveSettings => _actionMoveSettings;

		public static Tools.Actions.Rotate.ToolSettings ActionRotateSettingsDefault => new Tools.Actions.Rotate.ToolSettings();
		public Tools.Actions.Rotate.ToolSettings ActionRotateSettings => _actionRotateSettings;

		public static Tools.Actions.Scale.ToolSettings ActionScaleSettingsDefault => new Tools.Actions.Scale.ToolSettings();
		public Tools.Actions.Scale.ToolSettings ActionScaleSettings => _actionScaleSettings;

		public static Tools.Actions.Thin.ToolSettings ActionThinSettingsDefault => new Tools.Actions.Thin.ToolSettings();
		public Tools.Actions.Thin.ToolSettings ActionThinSettings => _actionThinSettings;

		public static Tools.Actions.CircleToPoint.ToolSettings ActionCircleToPointSettingsDefault =>
			new Tools.Actions.CircleToPoint.ToolSettings();
		public Tools.Actions.CircleToPoint.ToolSettings ActionCircleToPointSettings => _actionCircleToPointSettings;
		
		public static Tools.Actions.Merge.ToolSettings ActionMergeSettingsDefault => new Tools.Actions.Merge.ToolSettings();
		public Tools.Actions.Merge.ToolSettings ActionMergeSettings => _actionMergeSettings;

		/// <summary>
		/// The duplicate default builds a ConsolidatedSettings, the same type its field and
		/// descriptor hold. All three must change together if that type changes.
		/// </summary>
		public static Tools.Actions.Duplicate.ConsolidatedSettings ActionDuplicateSettingsDefault => new Tools.Actions.Duplicate.ConsolidatedSettings();
		public Tools.Actions.Duplicate.ConsolidatedSettings ActionDuplicateSettings => _actionDuplicateSettings;

		public static Tools.Replace.Spline.ToolSettings ReplaceSplineSettingsDefault => new Tools.Replace.Spline.ToolSettings();
		public Tools.Replace.Spline.ToolSettings ReplaceSplineSettings => _replaceSplineSettings;

		public static Tools.Replace.Arc.Offset.ToolSettings ReplaceArcOffsetSettingsDefault => new Tools.Replace.Arc.Offset.ToolSettings();
		public Tools.Replace.Arc.Offset.ToolSettings ReplaceArcOffsetSettings => _replaceArcOffsetSettings;

		public static Tools.Replace.Bezier.Fit.ToolSettings ReplaceBezierFitSettingsDefault => new Tools.Replace.Bezier.Fit.ToolSettings();
		public Tools.Replace.Bezier.Fit.ToolSettings ReplaceBezierFitSettings => _replaceBezierFitSettings;

		public static Tools.Replace.Arc.Fillet.ToolSettings ReplaceArcFilletSettingsDefault => new Tools.Replace.Arc.Fillet.ToolSettings();
		public Tools.Replace.Arc.Fillet.ToolSettings ReplaceArcFilletSettings => _replaceArcFilletSettings;

		public static Tools.Guides.AngleGuide.ToolSettings AngleGuideSettingsDefault => new Tools.Guides.AngleGuide.ToolSettings();
		public Tools.Guides.AngleGuide.ToolSettings AngleGuideSettings => _angleGuideSettings;

		public static Tools.Guides.TangentGuide.ToolSettings TangentGuideSettingsDefault =>
			new Tools.Guides.TangentGuide.ToolSettings();
		public Tools.Guides.TangentGuide.ToolSettings TangentGuideSettings => _tangentGuideSettings;

		public static Tools.Guides.DistanceGuide.ToolSettings DistanceGuideSettingsDefault =>
			new Tools.Guides.DistanceGuide.ToolSettings();
		public Tools.Guides.DistanceGuide.ToolSettings DistanceGuideSettings => _distanceGuideSettings;

		private bool _snapToIntersections = SnapToIntersectionsDefault;
		/// <summary>
		/// Static readonly fields are initialized in textual order, so this default must stay above
		/// the descriptor that reads it. The instance field can use it wherever it sits, since
		/// static initialization finishes before any instance is built.
		/// </summary>
		public static readonly bool SnapToIntersectionsDefault = false;
		/// <summary>
		/// Scalar descriptors pass the default value directly instead of a factory, because a bool
		/// is copied on each use. They rely on the generic AtomicReader and AtomicBuilder helpers
		/// in place of type-specific XML classes.
		/// </summary>
		public static readonly AtomicElement<bool> SnapToIntersectionsElement = new AtomicElement<bool>(
			@"_snapToIntersections",
			SnapToIntersectionsDefault,
			new AtomicVersion<bool>(1, EditorSettingsXmlConstants.V0001.SnapToIntersections, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
		);

		public bool SnapToIntersections
		{
			get => _snapToIntersections;
			// Assignments go through the inherited Set, which receives the backing field by ref
			// together with an expression naming this property. The auto-properties further down
			// never call Set.
			set => Set(() => SnapToIntersections, ref _snapToIntersections, value);
		}

		private double _backgroundPhotoOpacity = BackgroundPhotoOpacityDefault;
		/// <summary>
		/// A worked case of the ordering rule. If this line sat below the descriptor, the
		/// descriptor would receive 0.0 rather than 1.0, while the field would still get 1.0, so
		/// the two would carry different defaults.
		/// </summary>
		public static readonly double BackgroundPhotoOpacityDefault = 1.0;
		/// <summary>
		/// The descriptor's name and its XML constant say Image, while the field and the property
		/// say Photo. The string argument follows the field's spelling.
		/// </summary>
		public static readonly AtomicElement<double> BackgroundImageOpacityElement = new AtomicElement<double>(
			@"_backgroundPhotoOpacity",
			BackgroundPhotoOpacityDefault,
			new AtomicVersion<double>(1, EditorSettingsXmlConstants.V0001.BackgroundImageOpacity, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>)
		);

		public double BackgroundPhotoOpacity
		{
			get => _backgroundPhotoOpacity;
			set => Set(() => BackgroundPhotoOpacity, ref _backgroundPhotoOpacity, value);
		}

		private bool _usePatternBackgroundPhotoOpacity = UsePatternBackgroundPhotoOpacityDefault;
		public static readonly bool UsePatternBackgroundPhotoOpacityDefault = false;
		/// <summary>
		/// The only descriptor here with two versions. Entry 1 uses the V0001 constant spelled with
		/// Image, and entry 2 uses the V0002 constant spelled with Photo. Both are read and written
		/// as a plain bool.
		/// </summary>
		public static readonly AtomicElement<bool> UsePatternBackgroundPhotoOpacityElement = new AtomicElement<bool>(
			@"_usePatternBackgroundPhotoOpacity",
			UsePatternBackgroundPhotoOpacityDefault,
			new AtomicVersion<bool>(1, EditorSettingsXmlConstants.V0001.UsePatternBackgroundImageOpacity, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>),
			new AtomicVersion<bool>(2, EditorSettingsXmlConstants.V0002.UsePatternBackgroundPhotoOpacity, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
		);

		public bool UsePatternBackgroundPhotoOpacity
		{
			get => _usePatternBackgroundPhotoOpacity;
			set => Set(() => UsePatternBackgroundPhotoOpacity, ref _usePatternBackgroundPhotoOpacity, value);
		}

		/// <summary>
		/// Persisted like the scalars above. NewPatternRemoveEntities further down reads and writes
		/// this same property rather than a field of its own.
		/// </summary>
		private bool _removeElementsOnNewPattern = RemoveElementsOnNewPatternDefault;
		public static readonly bool RemoveElementsOnNewPatternDefault = false;
		public static readonly AtomicElement<bool> RemoveElementsOnNewPatternElement = new AtomicElement<bool>(
			@"_removeElementsOnNewPattern",
			RemoveElementsOnNewPatternDefault,
			new AtomicVersion<bool>(1, EditorSettingsXmlConstants.V0001.RemoveElementsOnNewPattern, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
		);

		public bool RemoveElementsOnNewPattern
		{
			get => _removeElementsOnNewPattern;
			set => Set(() => RemoveElementsOnNewPattern, ref _removeElementsOnNewPattern, value);
		}

		private bool _removeElementsOnNewPatternUpdate = RemoveElementsOnNewPatternUpdateDefault;
		/// <summary>
		/// Unlike the removal setting above, which starts false, removal on a new-pattern update
		/// starts true.
		/// </summary>
		public static readonly bool RemoveElementsOnNewPatternUpdateDefault = true;
		public static readonly AtomicElement<bool> RemoveElementsOnNewPatternUpdateElement = new AtomicElement<bool>(
			@"_removeElementsOnNewPatternUpdate",
			RemoveElementsOnNewPatternUpdateDefault,
			new AtomicVersion<bool>(1, EditorSettingsXmlConstants.V0001.RemoveElementsOnNewPatternUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
		);

		public bool RemoveElementsOnNewPatternUpdate
		{
			get => _removeElementsOnNewPatternUpdate;
			set => Set(() => RemoveElementsOnNewPatternUpdate, ref _removeElementsOnNewPatternUpdate, value);
		}

		/// <summary>
		/// The field starts as the static PartSearchHistoryDefault instance itself, not a copy. The
		/// descriptor's factory, by contrast, returns a new empty collection on each call.
		/// </summary>
		private ObservableCollection<PartBrowserSearchHistoryPreset> _searchPartsHistory = PartSearchHistoryDefault;
		public static readonly ObservableCollection<PartBrowserSearchHistoryPreset> PartSearchHistoryDefault =
			new ObservableCollection<PartBrowserSearchHistoryPreset>();
		/// <summary>
		/// Unlike the other descriptors, this one reads and writes a whole list, through the
		/// BuildList methods of the preset reader and builder.
		/// </summary>
		public static readonly AtomicElement<ObservableCollection<PartBrowserSearchHistoryPreset>> SearchPartsHistoryElement = new AtomicElement<ObservableCollection<PartBrowserSearchHistoryPreset>>(
			@"_searchPartsHistory",
			() => new ObservableCollection<PartBrowserSearchHistoryPreset>(),
			new AtomicVersion<ObservableCollection<PartBrowserSearchHistoryPreset>>(1, EditorSettingsXmlConstants.V0001.SearchPartsHistory, PartBrowserSearchHistoryPresetXmlReader.BuildList, PartBrowserSearchHistoryPresetXmlBuilder.BuildList)
		);

		public ObservableCollection<PartBrowserSearchHistoryPreset> SearchPartsHistory
		{
			get => _searchPartsHistory;
			// Only replacing the whole collection goes through Set. Adding or removing items
			// changes the existing ObservableCollection, which raises its own change events
			// separately from this property.
			set => Set(() => SearchPartsHistory, ref _searchPartsHistory, value);
		}

		/// <summary>
		/// No initializer, so the field is null on a new instance until it is assigned, even though
		/// the descriptor carries a default of its own.
		/// </summary>
		private string _recentPartsHistory;
		public static readonly AtomicElement<string> RecentPartsHistoryElement = new AtomicElement<string>(
			"_recentPartsHistory",
			"",
			new AtomicVersion<string>(1, EditorSettingsXmlConstants.V0001.RecentPartsHistory, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>)
		);

		public string RecentPartsHistory
		{
			get => _recentPartsHistory;
			set => Set(() => RecentPartsHistory, ref _recentPartsHistory, value);
		}

		/// <summary>
		/// Both limits are plain integers, each defaulting to 10. Nothing in this class trims
		/// either history to them or rejects zero or negative values.
		/// </summary>
		private int _maximumRecentPartsHistory = MaximumRecentPartsHistoryDefault;
		public static readonly int MaximumRecentPartsHistoryDefault = 10;
		public static readonly AtomicElement<int> MaximumRecentPartsHistoryElement = new AtomicElement<int>(
			@"_maximumRecentPartsHistory",
			MaximumRecentPartsHistoryDefault,
			new AtomicVersion<int>(1, EditorSettingsXmlConstants.V0001.MaximumRecentPartsHistory, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>)
		);

		public int MaximumRecentPartsHistory
		{
			get => _maximumRecentPartsHistory;
			set => Set(() => MaximumRecentPartsHistory, ref _maximumRecentPartsHistory, value);
		}

		private int _maximumSearchPartsHistory = MaximumSearchPartsHistoryDefault;
		public static readonly int MaximumSearchPartsHistoryDefault = 10;
		public static readonly AtomicElement<int> MaximumSearchPartsHistoryElement = new AtomicElement<int>(
			@"_maximumSearchPartsHistory",
			MaximumSearchPartsHistoryDefault,
			new AtomicVersion<int>(1, EditorSettingsXmlConstants.V0001.MaximumSearchPartsHistory, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>)
		);

		public int MaximumSearchPartsHistory
		{
			get => _maximumSearchPartsHistory;
			set => Set(() => MaximumSearchPartsHistory, ref _maximumSearchPartsHistory, value);
		}

		/// <summary>
		/// From here the settings are plain auto-properties with no backing default, no descriptor
		/// in this class and no call to Set. They start at their type's default (false, 0, null, or
		/// the enum's zero value), and assigning one only stores the value.
		/// </summary>
		public Quaneren.Core.Entities.SeamStyle SeamStyle { get; set; }
		/// <summary>
		/// Named as a duration but stored as a bare double with no unit given here; it starts at 0.
		/// </summary>
		public double AllowedDurationCreatingIntersectionSnapPoints { get; set; }
		public bool IsCreatingSnapPointsFromElementIntersections { get; set; }
		public bool IsCreatingSnapPointsFromGuideIntersections { get; set; }
		public bool IsCreatingTangentSnapPoints { get; set; }
		public bool IsCreatingTangentSnapPointsOnDistanceGuides { get; set; }
		public bool IsCreatingPerpendicularSnapPoints { get; set; }
		public bool IsCreatingPerpendicularSnapPointsOnGuides { get; set; }
		public bool IsAllowingSnappingToGuideCenter { get; set; }
		public bool IsAllowingSnappingToGuideLines { get; set; }
		public bool IsSelectingElementsOnMouseDown { get; set; }
		public bool IsShowingGrid { get; set; }
		public bool IsShowingGridLabels { get; set; }
		public bool IsSnappingToGrid { get; set; }
		public bool IsShowingGridPositionWhenSnapping { get; set; }
		public bool IsHidingCentermarkWithGrid { get; set; }
		public GridScalingFormulaType GridScalingMode { get; set; }
		public double GridCellSpacing { get; set; }
		public bool IsGridCellSpacingMinimum { get; set; }
		public int GridDensity { get; set; }
		public bool IsUsingAlternatingColorsOnGridRows { get; set; }
		public bool IsUsingAlternatingColorsOnGridColumns { get; set; }
		public bool IsSwappingAlternatingColors { get; set; }
		public bool IsUsingGridBackdrop { get; set; }
		public double GridBackdropOpacity { get; set; }
		public string GridFontFamilyName { get; set; }
		public float GridFontSize { get; set; }
		/// <summary>
		/// GridColorPresets starts null rather than empty, so code reading it on a fresh instance
		/// must expect null until a list is assigned.
		/// </summary>
		public List<GridColorPresetSettings> GridColorPresets { get; set; }
		public int SelectedGridColorPreset { get; set; }
		public double RadialSnappingDelta { get; set; }
		public double RadialSnappingMultiplierDivisor { get; set; }
		public bool IsRotationSnapping { get; set; }
		public double RotationSnappingDelta { get; set; }
		/// <summary>
		/// The four last-used plotting tool references are separate auto-properties, independent of
		/// DefaultPlottingToolReference and of each other.
		/// </summary>
		public ToolReference LastPointEntityPlottingToolReference { get; set; }
		public ToolReference LastContinuousEntityPlottingToolReference { get; set; }
		public ToolReference LastTextEntityPlottingToolReference { get; set; }
		public ToolReference LastBarcodeEntityPlottingToolReference { get; set; }
		public string ElementExplorerSortName { get; set; }
		/// <summary>
		/// Starts at ListSortDirection.Ascending, that enum's zero value, while the sort name
		/// beside it starts null.
		/// </summary>
		public System.ComponentModel.ListSortDirection ElementExplorerSortDirection { get; set; }
		public bool KeepElementsHighlightedWhenSelected { get; set; }
		public PointSize PointSize { get; set; }
		public bool IsShowingSnapPointDetectionRadius { get; set; }
		public double SnapPointDetectionRadius { get; set; }
		public double SnapDistance { get; set; }
		public bool IsCreatingOriginals { get; set; }
		public bool IsShowingSelectionCenterPoint { get; set; }
		public bool IsPreventingCreateOnMouseDown { get; set; }
		public bool UseAdvancedExtendTrimTool { get; set; }
		public bool IsRotatingBackgroundImageInRotateAction { get; set; }
		public bool IsPatternCollectionTileLayout { get; set; }
		public bool IsShowingDetailsColumn { get; set; }
		public bool IsShowingSeamToolColumn { get; set; }
		public bool IsShowingSeamWidthColumn { get; set; }
		public bool IsShowingNotchesColumn { get; set; }
		public bool IsShowingAnchorsColumn { get; set; }
		public bool IsShowingAlignmentColumn { get; set; }
		public bool IsShowingRegisterMarkerColumn { get; set; }
		public bool IsShowingGroupedColumn { get; set; }
		public bool IsShowingPriorityColumn { get; set; }
		public bool IsShowingPerimeterColumn { get; set; }
		public bool IsShowingPerimeterExcludeColumn { get; set; }
		public bool IsCreatingSingleNotchesFreehand { get; set; }

		/// <summary>
		/// The interface's name for RemoveElementsOnNewPattern.
		/// </summary>
		public bool NewPatternRemoveEntities
		{
			// Reads and writes go through RemoveElementsOnNewPattern, so the value lives in one
			// field. Set is called with that property's expression, not with this one's.
			get => RemoveElementsOnNewPattern;
			set => RemoveElementsOnNewPattern = value;
		}

        /// <summary>
        /// Here the default and the descriptor come before the instance field, the reverse of the
        /// layout above. Only the order among the static fields matters, so the default must still
        /// precede the descriptor that reads it.
        /// </summary>
        public static readonly float ElementHighlightSizeDefault = 3f;
        public static readonly AtomicElement<float> ElementHighlightSizeElement = new AtomicElement<float>(
            @"_elementHighlightSize",
            ElementHighlightSizeDefault,
            new AtomicVersion<float>(1, EditorSettingsXmlConstants.V0001.ElementHighlightSize, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs<float>)
        );

        private float _elementHighlightSize = ElementHighlightSizeDefault;

        public float ElementHighlightSize
        {
            get { return _elementHighlightSize; }
            set { Set(() => ElementHighlightSize, ref _elementHighlightSize, value); }
        }

        /// <summary>
        /// Two independent float settings with defaults 6 and 2, each with its own descriptor and
        /// version 1 constant. Nothing here ties one to the other or checks their range.
        /// </summary>
        public static readonly float PerimeterStrokeDash1Default = 6f;
        public static readonly AtomicElement<float> PerimeterStrokeDash1Element = new AtomicElement<float>(
            @"_perimeterStrokeDash1",
            PerimeterStrokeDash1Default,
            new AtomicVersion<float>(1, EditorSettingsXmlConstants.V0001.PerimeterStrokeDash1, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs<float>)
        );

        private float _perimeterStrokeDash1 = PerimeterStrokeDash1Default;

        public float PerimeterStrokeDash1
        {
            get { return _perimeterStrokeDash1; }
            set { Set(() => PerimeterStrokeDash1, ref _perimeterStrokeDash1, value); }
        }

        public static readonly float PerimeterStrokeDash2Default = 2f;
        public static readonly AtomicElement<float> PerimeterStrokeDash2Element = new AtomicElement<float>(
            @"_perimeterStrokeDash2",
            PerimeterStrokeDash2Default,
            new AtomicVersion<float>(1, EditorSettingsXmlConstants.V0001.PerimeterStrokeDash2, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs<float>)
        );

        private float _perimeterStrokeDash2 = PerimeterStrokeDash2Default;

        public float PerimeterStrokeDash2
        {
            get { return _perimeterStrokeDash2; }
            set { Set(() => PerimeterStrokeDash2, ref _perimeterStrokeDash2, value); }
        }
    }
}
