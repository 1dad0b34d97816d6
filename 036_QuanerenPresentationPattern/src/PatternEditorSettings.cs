/*
 * Keeps the pattern editor's persisted settings: where the main window sits, which plotting tool
 * is the default, and one settings object for each editor tool. It is serialized as a DataContract
 * with IsReference, so an object referenced more than once keeps a single identity. Tool settings
 * objects are found by reflection over the public instance properties, and that set drives both
 * the SettingsSource push-down and the GetSettings lookup. The default plotting tool is stored as
 * a ToolReference (process type plus index) and is resolved against the SettingsSource tool
 * collection only when read, so it yields null until a source is assigned. Writable properties go
 * through MvvmLight's Set, which raises change notifications.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Coordinates;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Quaneren.Presentation.Pattern
{
	[Obfuscation(Exclude = true)]
	[DataContract(IsReference = true)]
	public partial class PatternEditorSettings : SettingsBase, IEditorSettings, ISettingsBase
	{
		/// <summary>
		/// A stored width or height below this value is treated as unusable and replaced when read;
		/// for example, a saved size of 0 x 600 fails the width check and comes back as
		/// WindowSizeDefault.
		/// </summary>
		private const double MinimumWindowSize = 10;

		#region Overriden

		/// <summary>
		/// A property qualifies only when the base type of its declared type implements
		/// IEditorToolSettings, and a getter result that is null or not an IEditorToolSettings is
		/// skipped. Because GetType() is used, properties of derived classes are scanned too. The
		/// iterator is lazy, so every new enumeration repeats the reflection and reads the current
		/// property values.
		/// </summary>
		private IEnumerable<IEditorToolSettings> GetAllSubSettings()
		{
			var subPropertyInfos = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.PropertyType.BaseType != null
							&& p.PropertyType.BaseType.GetInterfaces().Any(i => i == typeof (IEditorToolSettings)));
			foreach (var propertyInfo in subPropertyInfos)
			{
				// Invoking the getter reads the live instance, so a replaced tool settings object
				// is seen at once, and the type pattern drops null values.
				if (propertyInfo.GetGetMethod().Invoke(this, null) is IEditorToolSettings settings)
					yield return settings;
			}
		}

		/// <summary>
		/// Assigning a source here also pushes the same value to every discovered tool settings
		/// object, so tools resolve against the same tool collection as this object.
		/// </summary>
		public override IPresentationSettingsSource SettingsSource
		{
			get => base.SettingsSource;
			set
			{
				base.SettingsSource = value;
				// Each discovered object is cast to EditingToolSettings, so this loop requires
				// every discovered sub-setting to be that type. An instance assigned later through
				// a tool property setter receives the source only at the next assignment of
				// SettingsSource.
				foreach (var editorToolSetting in GetAllSubSettings())
				{
					((EditingToolSettings) editorToolSetting).SettingsSource = value;
				}
			}
		}

		#endregion

		#region Factory

		/// <summary>
		/// Excluded from serialization and rebuilt by reflection on every enumeration rather than
		/// cached.
		/// </summary>
		[IgnoreDataMember]
		public IEnumerable<IEditorToolSettings> AllSettings => GetAllSubSettings();

		/// <summary>
		/// Looks for an exact runtime type match first, so a subclass of T does not match at this
		/// level. If nothing matches, it asks each top-level settings object for a child of type T
		/// through GetChildSettings and returns the first non-null result, or null when none is
		/// found. For example, GetSettings&lt;MoveToolSettings&gt;() returns the MoveToolSettings
		/// property value, provided that property is among the discovered objects.
		/// </summary>
		public T GetSettings<T>() where T : class
		{
			var result = AllSettings.FirstOrDefault(s => s.GetType() == typeof(T)) as T;
			if (result == null)
			{
				// Enumerates AllSettings a second time, which repeats the reflection scan, and
				// FirstOrDefault stops at the first object that supplies a child.
				result = AllSettings.Select(s => s.GetChildSettings<T>()).FirstOrDefault(s => s != null);
			}
			return result;
		}

		#endregion

		#region General

		[DataMember(IsRequired = true)]
		public Point MainWindowLocation
		{
			get => _windowLocation;
			// Set raises PropertyChanged only when the value actually differs.
			set => Set(() => MainWindowLocation, ref _windowLocation, value);
		}

		[DataMember(IsRequired = true)]
		public Size MainWindowSize
		{
			// The getter repairs an undersized value and writes the default back into the field,
			// so later reads and serialization see the default. This repair raises no change
			// notification.
			get
			{
				if (_windowSize.Width < MinimumWindowSize || _windowSize.Height < MinimumWindowSize)
				{
					_windowSize = WindowSizeDefault;
				}
				return _windowSize;
			}
			set => Set(() => MainWindowSize, ref _windowSize, value);
		}

		[DataMember(IsRequired = true)]
		public bool MainWindowMaximized
		{
			get => _isWindowMaximized;
			// Stored and serialized as is; this class does not tie it to MainWindowLocation or
			// MainWindowSize.
			set => Set(() => MainWindowMaximized, ref _isWindowMaximized, value);
		}

		[DataMember]
		public string UiCulture
		{
			get => string.Empty;
		}

		#endregion

		#region Plotting

		/// <summary>
		/// Not serialized itself. It is derived from DefaultPlottingToolReference by looking the
		/// reference up in the source's tool collection, and it returns null while no source is
		/// set.
		/// </summary>
		[IgnoreDataMember]
		public Tool DefaultPlottingTool
		{
			get
			{
				if (SettingsSource == null) return null;
				return SettingsSource.ToolCollection.GetTool(_defaultPlottingToolReference);
			}
			set
			{
				// A null tool or a missing source leaves the stored reference unchanged. Otherwise
				// the reference is rebuilt from the tool's ProcessType and its index in the
				// collection, and it goes through the private setter so dependent notifications
				// fire.
				if (value == null || SettingsSource == null) return;
				DefaultPlottingToolReference = new ToolReference(value.ProcessType,
					SettingsSource.ToolCollection.GetToolIndex(value));
			}
		}

		#region DefaultPlottingToolReference

		[DataMember(IsRequired = true)]
		public ToolReference DefaultPlottingToolReference
		{
			// Fills a null field lazily with a fresh default (Cut, index 0), so readers and
			// serialization never get null from this property.
			get => _defaultPlottingToolReference ?? (_defaultPlottingToolReference = DefaultPlottingToolReferenceDefault);
			private set
			{
				Set(() => DefaultPlottingToolReference, ref _defaultPlottingToolReference, value);
				// DefaultPlottingTool and the brush are computed from this reference, so bindings
				// on them are told to refresh whenever it changes.
				RaisePropertyChanged(() => DefaultPlottingTool);
				RaisePropertyChanged(() => DefaultPlottingToolReferenceBrush);
			}
		}

		/// <summary>
		/// Builds a new reference on every call, so callers never share or change one default
		/// instance.
		/// </summary>
		public static ToolReference DefaultPlottingToolReferenceDefault => new ToolReference(ProcessType.Cut, 0);

		#endregion

		/// <summary>
		/// Uses the resolved tool's color brush and falls back to Transparent when no tool
		/// resolves, for example before SettingsSource is assigned.
		/// </summary>
		[IgnoreDataMember]
		public System.Windows.Media.Brush DefaultPlottingToolReferenceBrush => DefaultPlottingTool?.Color.Brush ?? System.Windows.Media.Brushes.Transparent;

		#endregion

		#region Editor Tools Options

		#region Selector Tool Options

		/// <summary>
		/// Each Default factory in this class returns a new instance on every call and does not
		/// change the instance that is serialized.
		/// </summary>
		public static SelectorToolSettings SelectorToolSettingsDefault => new SelectorToolSettings();

		/// <summary>
		/// Getter-only properties such as this one expose their backing field directly and raise no
		/// change notification. Unlike the properties with setters further down, the instance
		/// cannot be swapped from outside the class.
		/// </summary>
		[DataMember(IsRequired = true)]
		public SelectorToolSettings SelectorToolSettings => _selectorToolSettings;

		#endregion

		#region Creating Tools Options

		public static PointCreationToolSettings PointCreationToolSettingsDefault => new PointCreationToolSettings();

		/// <summary>
		/// Serialized as required, so the data contract expects a member for it when reading.
		/// </summary>
		[DataMember(IsRequired = true)]
		public PointCreationToolSettings PointCreationToolSettings => _pointCreationToolSettings;

		public static ArcCreationToolSettings ArcCreationToolSettingsDefault => new ArcCreationToolSettings();
		[DataMember(IsRequired = true)]
		public ArcCreationToolSettings ArcCreationToolSettings => _arcCreationToolSettings;

		public static ArcSweepCreationToolSettings ArcSweepCreationToolSettingsDefault => new ArcSweepCreationToolSettings();

		[DataMember(IsRequired = true)]
		public ArcSweepCreationToolSettings ArcSweepCreationToolSettings => _arcSweepCreationToolSettings;

		public static BezierCreationToolSettings BezierCreationToolSettingsDefault => new BezierCreationToolSettings();

		[DataMember(IsRequired = true)]
		public BezierCreationToolSettings BezierCreationToolSettings => _bezierCreationToolSettings;

		public static CircleCreationToolSettings CircleCreationToolSettingsDefault => new CircleCreationToolSettings();

		[DataMember(IsRequired = true)]
		public CircleCreationToolSettings CircleCreationToolSettings => _circleCreationToolSettings;

		public static EllipseCreationToolSettings EllipseCreationToolSettingsDefault => new EllipseCreationToolSettings();

		[DataMember(IsRequired = true)]
		public EllipseCreationToolSettings EllipseCreationToolSettings => _ellipseCreationToolSettings;

		public static LineCreationToolSettings LineCreationToolSettingsDefault => new LineCreationToolSettings();

		[DataMember(IsRequired = true)]
		public LineCreationToolSettings LineCreationToolSettings => _lineCreationToolSettings;

		public static PolyCreationToolSettings PolyCreationToolSettingsDefault => new PolyCreationToolSettings();

		[DataMember(IsRequired = true)]
		public PolyCreationToolSettings PolyCreationToolSettings => _polyCreationToolSettings;

		public static SplineCreationToolSettings SplineCreationToolSettingsDefault => new SplineCreationToolSettings();

		[DataMember(IsRequired = true)]
		public SplineCreationToolSettings SplineCreationToolSettings => _splineCreationToolSettings;

		public static RectangleCreationToolSettings RectangleCreationToolSettingsDefault => new RectangleCreationToolSettings();

		[DataMember(IsRequired = true)]
		public RectangleCreationToolSettings RectangleCreationToolSettings => _rectangleCreationToolSettings;

		public static PolygonCreationToolSettings PolygonCreationToolSettingsDefault => new PolygonCreationToolSettings();

		[DataMember(IsRequired = true)]
		public PolygonCreationToolSettings PolygonCreationToolSettings => _polygonCreationToolSettings;

		public static TriangleCreationToolSettings TriangleCreationToolSettingsDefault => new TriangleCreationToolSettings();

		[DataMember(IsRequired = true)]
		public TriangleCreationToolSettings TriangleCreationToolSettings => _triangleCreationToolSettings;

		public static TextCreationToolSettings TextCreationToolSettingsDefault => new TextCreationToolSettings();

		[DataMember(IsRequired = true)]
		public TextCreationToolSettings TextCreationToolSettings => _textCreationToolSettings;

        /// <summary>
        /// Follows the same pattern as the other creation tools: a fresh default factory plus a
        /// getter-only serialized instance.
        /// </summary>
        public static BarcodeCreationToolSettings BarcodeCreationToolSettingsDefault => new BarcodeCreationToolSettings();

        [DataMember(IsRequired = true)]
        public BarcodeCreationToolSettings BarcodeCreationToolSettings => _barcodeCreationToolSettings;

        public static NotchCreationToolSettings NotchCreationToolSettingsDefault => new NotchCreationToolSettings();

		[DataMember(IsRequired = true)]
		public NotchCreationToolSettings NotchCreationToolSettings => _notchCreationToolSettings;

        /// <summary>
        /// Its settings class is separate from NotchCreationToolSettings and is serialized as its
        /// own required member.
        /// </summary>
        public static EvenlySpacedNotchCreationToolSettings EvenlySpacedNotchCreationToolSettingsDefault => new EvenlySpacedNotchCreationToolSettings();

        [DataMember(IsRequired = true)]
        public EvenlySpacedNotchCreationToolSettings EvenlySpacedNotchCreationToolSettings => _evenlySpacedNotchCreationToolSettings;

		public static AnchorCreationToolSettings AnchorCreationToolSettingsDefault => new AnchorCreationToolSettings();

		/// <summary>
		/// The last creation tool entry; like the others, it takes part in GetAllSubSettings
		/// discovery when its type qualifies.
		/// </summary>
		[DataMember(IsRequired = true)]
		public AnchorCreationToolSettings AnchorCreationToolSettings => _anchorCreationToolSettings;

		#endregion

		#region Coordinates Tools Options

		public static OriginToolSettings OriginToolSettingsDefault => new OriginToolSettings();

		/// <summary>
		/// Getter-only, like the creation tools, so the origin settings instance is fixed for the
		/// lifetime of this object.
		/// </summary>
		[DataMember(IsRequired = true)]
		public OriginToolSettings OriginToolSettings => _originToolSettings;

		#endregion

		#region Edit Tools Options

		public static BreakToolSettings BreakToolSettingsDefault => new BreakToolSettings();

		/// <summary>
		/// From here on, most tool settings have setters, so a whole settings object can be
		/// replaced with a change notification. The replacement does not receive the current
		/// SettingsSource until that property is assigned again.
		/// </summary>
		[DataMember(IsRequired = true)]
		public BreakToolSettings BreakToolSettings
		{
			get => _breakToolSettings;
			set => Set(() => BreakToolSettings, ref _breakToolSettings, value);
		}

		public static BreakAtCornersToolSettings BreakAtCornersToolSettingsDefault => new BreakAtCornersToolSettings();

		[DataMember(IsRequired = true)]
		public BreakAtCornersToolSettings BreakAtCornersToolSettings
		{
			get => _breakAtCornersToolSettings;
			set => Set(() => BreakAtCornersToolSettings, ref _breakAtCornersToolSettings, value);
		}

		public static AddRemovePointsToolSettings AddRemovePointsToolSettingsDefault => new AddRemovePointsToolSettings();

		[DataMember(IsRequired = true)]
		public AddRemovePointsToolSettings AddRemovePointsToolSettings
		{
			get => _addRemovePointsToolSettings;
			set => Set(() => AddRemovePointsToolSettings, ref _addRemovePointsToolSettings, value);
		}

		public static PointAtDistanceToolSettings PointAtDistanceSettingsDefault => new PointAtDistanceToolSettings();

		/// <summary>
		/// Getter-only, unlike its neighbours in this region, so this instance cannot be replaced
		/// from outside.
		/// </summary>
		[DataMember(IsRequired = true)]
		public PointAtDistanceToolSettings PointAtDistanceSettings => _pointAtDistanceSettings;

		public static AlignToolSettings AlignToolSettingsDefault => new AlignToolSettings();

		[DataMember(IsRequired = true)]
		public AlignToolSettings AlignToolSettings
		{
			get => _alignToolSettings;
			set => Set(() => AlignToolSettings, ref _alignToolSettings, value);
		}

		public static AlignParallelToolSettings AlignParallelToolSettingsDefault => new AlignParallelToolSettings();

		[DataMember(IsRequired = true)]
		public AlignParallelToolSettings AlignParallelToolSettings
		{
			get => _alignParallelToolSettings;
			set => Set(() => AlignParallelToolSettings, ref _alignParallelToolSettings, value);
		}

		public static LengthToolSettings LengthToolSettingsDefault => new LengthToolSettings();

		[DataMember(IsRequired = true)]
		public LengthToolSettings LengthToolSettings
		{
			get => _lengthToolSettings;
			set => Set(() => LengthToolSettings, ref _lengthToolSettings, value);
		}

		/// <summary>
		/// Trim/Extend Tools
		/// </summary>
		public static ExtendTrimToolSettings ExtendTrimToolSettingsDefault => new ExtendTrimToolSettings();

		[DataMember(IsRequired = true)]
		public ExtendTrimToolSettings ExtendTrimToolSettings
		{
			get => _extendTrimToolSettings;
			set => Set(() => ExtendTrimToolSettings, ref _extendTrimToolSettings, value);
		}

		/// <summary>
		/// Fully qualified because the legacy namespace declares a class with the same name as the
		/// ExtendTrimToolSettings used above.
		/// </summary>
		public static Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings ExtendTrimLegacyToolSettingsDefault => new Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings();

		[DataMember(IsRequired = true)]
		public Tools.Editing.ExtendTrimLegacy.ExtendTrimToolSettings ExtendTrimLegacyToolSettings
		{
			get => _extendTrimLegacyToolSettings;
			set => Set(() => ExtendTrimLegacyToolSettings, ref _extendTrimLegacyToolSettings, value);
		}

		/// <summary>
		/// A plain serialized flag kept next to both extend/trim settings objects; nothing in this
		/// class reads it.
		/// </summary>
		[DataMember(IsRequired = true)]
		public bool UseAdvancedExtendTrimTool
		{
			get => _useAdvancedExtendTrimTool;
			set => Set(() => UseAdvancedExtendTrimTool, ref _useAdvancedExtendTrimTool, value);
		}

        public static MirrorToolSettings MirrorToolSettingsDefault => new MirrorToolSettings();

        [DataMember(IsRequired = true)]
        public MirrorToolSettings MirrorToolSettings
        {
            get => _mirrorToolSettings;
            // Replacing the instance raises PropertyChanged for MirrorToolSettings only.
            set => Set(() => MirrorToolSettings, ref _mirrorToolSettings, value);
        }
        #endregion

        #region Section Tools Options

        /// <summary>
        /// The property name differs from its type name CombineEntitiesSettings; serialization uses
        /// the property name as the member name.
        /// </summary>
        public static CombineEntitiesSettings CombineToolSettingsDefault => new CombineEntitiesSettings();

		[DataMember(IsRequired = true)]
		public CombineEntitiesSettings CombineToolSettings
		{
			get => _combineToolSettings;
			set => Set(() => CombineToolSettings, ref _combineToolSettings, value);
		}

		/// <summary>
		/// The default factory and property below follow the same replaceable pattern as the other
		/// section tools.
		/// </summary>
		public static MergeToolSettings MergeToolSettingsDefault => new MergeToolSettings();

        [DataMember(IsRequired = true)]
        public MergeToolSettings MergeToolSettings
        {
            get => _mergeToolSettings;
            set => Set(() => MergeToolSettings, ref _mergeToolSettings, value);
        }

		public static MoveToolSettings MoveToolSettingsDefault => new MoveToolSettings();

		[DataMember(IsRequired = true)]
		public MoveToolSettings MoveToolSettings
		{
			get => _moveToolSettings;
			set => Set(() => MoveToolSettings, ref _moveToolSettings, value);
		}

		public static RotateToolSettings RotateToolSettingsDefault => new RotateToolSettings();

		[DataMember(IsRequired = true)]
		public RotateToolSettings RotateToolSettings
		{
			get => _rotateToolSettings;
			set => Set(() => RotateToolSettings, ref _rotateToolSettings, value);
		}

		public static ScaleToolSettings ScaleToolSettingsDefault => new ScaleToolSettings();

		[DataMember(IsRequired = true)]
		public ScaleToolSettings ScaleToolSettings
		{
			get => _scaleToolSettings;
			set => Set(() => ScaleToolSettings, ref _scaleToolSettings, value);
		}

		public static ThinToolSettings ThinToolSettingsDefault => new ThinToolSettings();

		[DataMember(IsRequired = true)]
		public ThinToolSettings ThinToolSettings
		{
			get => _thinToolSettings;
			set => Set(() => ThinToolSettings, ref _thinToolSettings, value);
		}

		/// <summary>
		/// Like the others in this region, the setter goes through Set, so assigning the same
		/// instance again raises no notification.
		/// </summary>
		public static CircleToPointToolSettings CircleToPointToolSettingsDefault => new CircleToPointToolSettings();

		[DataMember(IsRequired = true)]
		public CircleToPointToolSettings CircleToPointToolSettings
		{
			get => _circleToPointToolSettings;
			set => Set(() => CircleToPointToolSettings, ref _circleToPointToolSettings, value);
		}

		public static DuplicateArrayToolSettings DuplicateArrayToolSettingsDefault => new DuplicateArrayToolSettings();

		[DataMember(IsRequired = true)]
		public DuplicateArrayToolSettings DuplicateArrayToolSettings
		{
			get => _duplicateArrayToolSettings;
			set => Set(() => DuplicateArrayToolSettings, ref _duplicateArrayToolSettings, value);
		}

		public static DuplicateDeltaToolSettings DuplicateDeltaToolSettingsDefault => new DuplicateDeltaToolSettings();

		[DataMember(IsRequired = true)]
		public DuplicateDeltaToolSettings DuplicateDeltaToolSettings
		{
			get => _duplicateDeltaToolSettings;
			set => Set(() => DuplicateDeltaToolSettings, ref _duplicateDeltaToolSettings, value);
		}

		/// <summary>
		/// The factory is split over two lines but, like the rest, returns a new instance on each
		/// call.
		/// </summary>
		public static DuplicateOffsetToolSettings DuplicateOffsetToolSettingsDefault
			=> new DuplicateOffsetToolSettings();

		[DataMember(IsRequired = true)]
		public DuplicateOffsetToolSettings DuplicateOffsetToolSettings
		{
			get => _duplicateOffsetToolSettings;
			set => Set(() => DuplicateOffsetToolSettings, ref _duplicateOffsetToolSettings, value);
		}

		/// <summary>
		/// Provides a fresh polar array settings object; the serialized instance is the property
		/// that follows.
		/// </summary>
		public static DuplicatePolarArrayToolSettings DuplicatePolarArrayToolSettingsDefault
			=> new DuplicatePolarArrayToolSettings();

		[DataMember(IsRequired = true)]
		public DuplicatePolarArrayToolSettings DuplicatePolarArrayToolSettings
		{
			get => _duplicatePolarArrayToolSettings;
			set => Set(() => DuplicatePolarArrayToolSettings, ref _duplicatePolarArrayToolSettings, value);
		}

		#endregion

		#region Replace Tools Options

		public static ConvertToSplineToolSettings ConvertToSplineToolSettingsDefault => new ConvertToSplineToolSettings();

		/// <summary>
		/// A replaceable, serialized settings object like those in the section tools region.
		/// </summary>
		[DataMember(IsRequired = true)]
		public ConvertToSplineToolSettings ConvertToSplineToolSettings
		{
			get => _convertToSplineToolSettings;
			set => Set(() => ConvertToSplineToolSettings, ref _convertToSplineToolSettings, value);
		}

		/// <summary>
		/// Builds a new instance on each call, like the other Default factories.
		/// </summary>
		public static ArcFitToolSettings ArcFitToolSettingsDefault => new ArcFitToolSettings();

		#endregion

		#endregion
	}
}
