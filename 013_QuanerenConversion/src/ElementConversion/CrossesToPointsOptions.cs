/*
 * Holds the settings for turning crosses into points. These are whether to convert, the radius and
 * rotation a cross is matched against with their tolerances, flags that waive the radius, rotation
 * or layer checks, a perpendicularity tolerance, and the tool references used for crosses and for
 * points. Each stored value has a public static default and a static AtomicElement that ties the
 * private field name to a version-1 XML element name and a pair of read and build delegates.
 * Property setters pass values to the base Set helper, clamping tolerances into fixed ranges on
 * the way. Attaching a SettingsSource re-raises the tool-reference notifications and resolves the
 * references to Tool objects. The tool lists and selected-tool setters read
 * SettingsSource.ToolCollection, so they need a source first.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.ElementConversion
{
    /// <summary>
    /// Every field starts from its static default through the initializers at the bottom, so an
    /// instance is usable before any value is assigned.
    /// </summary>
    public class CrossesToPointsOptions : SettingsBase
    {
        #region Constructors

        /// <summary>
        /// Leaves every field at its initializer default; with no SettingsSource yet, both selected
        /// tools stay null.
        /// </summary>
        public CrossesToPointsOptions()
        {
        }

        /// <summary>
        /// Assigns fields directly instead of through the properties, so no change notifications
        /// are raised and only the three tolerances are clamped. Radius keeps values below 0.01 and
        /// Rotation is not wrapped here, unlike their setters; for example, radiusTolerance 5 is
        /// stored as 1.0 but radius 0 is stored as 0.
        /// </summary>
        public CrossesToPointsOptions(bool convertCrossesToPoints, double radius, double radiusTolerance, bool useAnyRadius, double rotation, double rotationTolerance, bool useAnyRotation, bool useAnyLayer, double perpendicularityTolerance, ToolReference crossTool, ToolReference pointTool)
        {
            _convertCrossesToPoints = convertCrossesToPoints;
            _radius = radius;
            _radiusTolerance = ConstrainRadiusToleranceValue(radiusTolerance);
            _useAnyRadius = useAnyRadius;
            _rotation = rotation;
            _rotationTolerance = ConstrainRotationToleranceValue(rotationTolerance);
            _useAnyRotation = useAnyRotation;
            _useAnyLayer = useAnyLayer;
            _perpendicularityTolerance = ConstrainPerpendicularityToleranceValue(perpendicularityTolerance);
            _crossTool = crossTool;
            _pointTool = pointTool;
        }

        /// <summary>
        /// Copies through the source's public getters with the same clamping as the full
        /// constructor. SettingsSource, the selected tools and the cached tool lists are not
        /// copied, so the copy resolves its tools only once a source is attached.
        /// </summary>
        public CrossesToPointsOptions(CrossesToPointsOptions options)
        {
            _convertCrossesToPoints = options.ConvertCrossesToPoints;
            _radius = options.Radius;
            _radiusTolerance = ConstrainRadiusToleranceValue(options.RadiusTolerance);
            _useAnyRadius = options.UseAnyRadius;
            _rotation = options.Rotation;
            _rotationTolerance = ConstrainRotationToleranceValue(options.RotationTolerance);
            _useAnyRotation = options.UseAnyRotation;
            _useAnyLayer = options.UseAnyLayer;
            _perpendicularityTolerance = ConstrainPerpendicularityToleranceValue(options.PerpendicularityTolerance);
            _crossTool = options.CrossTool;
            _pointTool = options.PointTool;
        }

        #endregion

        #region Tool Helpers

        /// <summary>
        /// Exits early when no source is attached. The two notifications are raised before the
        /// lookups. Each non-null reference is resolved to a Tool and written straight into the
        /// selected-tool field. This skips the SelectedX setters, so no SelectedX notification is
        /// raised and the reference is not rewritten from the tool.
        /// </summary>
        private void RefreshTools()
        {
            if (SettingsSource == null) return;

            RaisePropertyChanged(() => CrossTool);
            RaisePropertyChanged(() => PointTool);
            if (_crossTool != null)
            {
                _selectedCrossTool = SettingsSource.ToolCollection.GetTool(_crossTool, null);
            }
            if (_pointTool != null)
            {
                _selectedPointTool = SettingsSource.ToolCollection.GetTool(_pointTool, null);
            }
        }

        #endregion

        /// <summary>
        /// The base value is set first so that RefreshTools reads the new source. Assigning null
        /// skips the refresh and keeps the previously resolved tools. The lists cached by
        /// PointTools and CrossTools are not touched here.
        /// </summary>
        public override IPresentationSettingsSource SettingsSource { 
            get => base.SettingsSource; 
            set 
            { 
                base.SettingsSource = value;
                RefreshTools();
            } 
        }

        #region Cross To Point Properties

        /// <summary>
        /// Plain pass-through flag with no clamping, unlike the numeric properties below.
        /// </summary>
        public bool ConvertCrossesToPoints
        {
            get => _convertCrossesToPoints;
            set => Set(() => ConvertCrossesToPoints, ref _convertCrossesToPoints, value);
        }

        /// <summary>
        /// Declared above its AtomicElement, so textual static initialization hands the element
        /// this value rather than the type's zero value; the same order holds for each default read
        /// by an element.
        /// </summary>
        public static readonly bool ConvertCrossesToPointsDefault = false;

        /// <summary>
        /// The atomicName string matches the private field name. The version entry names the XML
        /// element for format version 1 together with the reader and builder delegates used for a
        /// plain boolean.
        /// </summary>
        public static readonly AtomicElement<bool> ConvertCrossesToPointsElement = new AtomicElement<bool>
        (
            atomicName: "_convertCrossesToPoints",
            defaultValue: ConvertCrossesToPointsDefault,
            new AtomicVersion<bool>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.ConvertCrossesToPoints,
                mutator: AtomicReader.ReadAsBoolean,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        public double Radius
        {
            get => _radius;
            // Only a lower bound is applied: setting 0 or -3 stores 0.01, while any larger value
            // is kept as given.
            set => Set(() => Radius, ref _radius, Math.Max(value, 0.01));
        }

        public static readonly double RadiusDefault = 0.25;

        public static readonly AtomicElement<double> RadiusElement = new AtomicElement<double>
        (
            atomicName: "_radius",
            defaultValue: RadiusDefault,
            new AtomicVersion<double>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.Radius,
                mutator: AtomicReader.ReadAsDouble,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        /// <summary>
        /// Range limits are instance properties with constant values, so the constructors can call
        /// them before any state is set.
        /// </summary>
        public double MinimumRadiusTolerance => 0.01;

        public double MaximumRadiusTolerance => 1.0;

        /// <summary>
        /// Raises to the minimum first, then caps at the maximum: 0.005 becomes 0.01, 2.5 becomes
        /// 1.0, and 0.3 is kept.
        /// </summary>
        private double ConstrainRadiusToleranceValue(double value) => Math.Min(Math.Max(value, MinimumRadiusTolerance), MaximumRadiusTolerance);

        public double RadiusTolerance
        {
            get => _radiusTolerance;
            set => Set(() => RadiusTolerance, ref _radiusTolerance, ConstrainRadiusToleranceValue(value));
        }

        /// <summary>
        /// The default equals MinimumRadiusTolerance, so the tightest allowed radius match is the
        /// starting value.
        /// </summary>
        public static readonly double RadiusToleranceDefault = 0.01;

        public static readonly AtomicElement<double> RadiusToleranceElement = new AtomicElement<double>
        (
            atomicName: "_radiusTolerance",
            defaultValue: RadiusToleranceDefault,
            new AtomicVersion<double>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.RadiusTolerance,
                mutator: AtomicReader.ReadAsDouble,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        public bool UseAnyRadius
        {
            get => _useAnyRadius;
            set => Set(() => UseAnyRadius, ref _useAnyRadius, value);
        }

        public static readonly bool UseAnyRadiusDefault = false;

        public static readonly AtomicElement<bool> UseAnyRadiusElement = new AtomicElement<bool>
        (
            atomicName: "_useAnyRadius",
            defaultValue: UseAnyRadiusDefault,
            new AtomicVersion<bool>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.UseAnyRadius,
                mutator: AtomicReader.ReadAsBoolean,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        public double Rotation
        {
            get => _rotation;
            set
            {
                // C# remainder keeps the sign of the dividend. 2.0 becomes about 2.0 - 1.5708 =
                // 0.4292, and -2.0 becomes about -0.4292, so negative rotations stay negative and
                // only the magnitude is reduced below π/2.
                value %= (Math.PI / 2.0);
                Set(() => Rotation, ref _rotation, value);
            }
        }

        public static readonly double RotationDefault = 0;

        public static readonly AtomicElement<double> RotationElement = new AtomicElement<double>
        (
            atomicName: "_rotation",
            defaultValue: RotationDefault,
            new AtomicVersion<double>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.Rotation,
                mutator: AtomicReader.ReadAsDouble,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        public double MinimumRotationTolerance => 0.0;

        /// <summary>
        /// Upper limit is CallabexMath.ToRadians(90), the same ToRadians call used for the defaults
        /// below.
        /// </summary>
        public double MaximumRotationTolerance => CallabexMath.ToRadians(90);

        /// <summary>
        /// Same min-then-max clamp as the radius tolerance: a negative value becomes 0, and
        /// anything above ToRadians(90) is capped there.
        /// </summary>
        private double ConstrainRotationToleranceValue(double value) => Math.Min(Math.Max(value, MinimumRotationTolerance), MaximumRotationTolerance);

        public double RotationTolerance
        {
            get => _rotationTolerance;
            set => Set(() => RotationTolerance, ref _rotationTolerance, ConstrainRotationToleranceValue(value));
        }

        /// <summary>
        /// Computed once at type initialization from ToRadians(0.5).
        /// </summary>
        public static readonly double RotationToleranceDefault = CallabexMath.ToRadians(0.5);

        public static readonly AtomicElement<double> RotationToleranceElement = new AtomicElement<double>
        (
            atomicName: "_rotationTolerance",
            defaultValue: RotationToleranceDefault,
            new AtomicVersion<double>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.RotationTolerance,
                mutator: AtomicReader.ReadAsDouble,
                assigner: AtomicBuilder.BuildAsIs
            )
        );

        public bool UseAnyRotation
        {
            get => _useAnyRotation;
            // Plain pass-through flag; Rotation and RotationTolerance keep their stored values
            // when it changes.
            set => Set(() => UseAnyRotation, ref _useAnyRotation, value);
        }

        public static readonly bool UseAnyRotationDefault = false;

        public static readonly AtomicElement<bool> UseAnyRotationElement = new AtomicElement<bool>
        (
            atomicName: "_useAnyRotation",
            defaultValue: UseAnyRotationDefault,
            new AtomicVersion<bool>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.UseAnyRotation,
                mutator: AtomicReader.ReadAsBoolean,
                assigner: AtomicBuilder.BuildAsIs
            )
        );

        public bool UseAnyLayer
        {
            get => _useAnyLayer;
            set => Set(() => UseAnyLayer, ref _useAnyLayer, value);
        }

        /// <summary>
        /// The only flag in this class whose default is true.
        /// </summary>
        public static readonly bool UseAnyLayerDefault = true;

        public static readonly AtomicElement<bool> UseAnyLayerElement = new AtomicElement<bool>
        (
            atomicName: "_useAnyLayer",
            defaultValue: UseAnyLayerDefault,
            new AtomicVersion<bool>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.UseAnyLayer,
                mutator: AtomicReader.ReadAsBoolean,
                assigner: AtomicBuilder.BuildAsIs
            )
        );

        public double MinimumPerpendicularityTolerance => 0.0;

        /// <summary>
        /// The narrowest of the three tolerance ranges, capped at ToRadians(5.0).
        /// </summary>
        public double MaximumPerpendicularityTolerance => CallabexMath.ToRadians(5.0);

        /// <summary>
        /// Same min-then-max clamp order, bounded by the two perpendicularity limits above.
        /// </summary>
        private double ConstrainPerpendicularityToleranceValue(double value) => Math.Min(Math.Max(value, MinimumPerpendicularityTolerance), MaximumPerpendicularityTolerance);

        public double PerpendicularityTolerance
        {
            get => _perpendicularityTolerance;
            set => Set(() => PerpendicularityTolerance, ref _perpendicularityTolerance, ConstrainPerpendicularityToleranceValue(value));
        }

        public static readonly double PerpendicularityToleranceDefault = CallabexMath.ToRadians(0.5);

        public static readonly AtomicElement<double> PerpendicularityToleranceElement = new AtomicElement<double>
        (
            atomicName: "_perpendicularityTolerance",
            defaultValue: PerpendicularityToleranceDefault,
            new AtomicVersion<double>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.PerpendicularityTolerance,
                mutator: AtomicReader.ReadAsDouble,
                assigner: AtomicBuilder.BuildAsIs
            )
        );


        /// <summary>
        /// Built on first read from the tools that GetToolsByEntityType returns for PointEntity,
        /// then cached for the life of the instance. SettingsSource must be non-null at that first
        /// read, because its ToolCollection is dereferenced.
        /// </summary>
        public IEnumerable<Tool> PointTools => _pointTools ?? (_pointTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(PointEntity), SettingsSource.ToolCollection).ToList());

        public Tool SelectedPointTool
        {
            get => _selectedPointTool;
            // Stores the tool first, then for a non-null tool converts it back to a ToolReference
            // through the PointTool setter, raising that notification too. Setting null clears the
            // selection but leaves PointTool as it was.
            set
            {
                Set(() => SelectedPointTool, ref _selectedPointTool, value);
                if (value != null)
                {
                    PointTool = SettingsSource.ToolCollection.GetToolReference(value);
                }
            }
        }

        /// <summary>
        /// Expression-bodied, so each read yields a new ToolReference; the field initializer and
        /// PointToolElement each receive their own instance.
        /// </summary>
        public static ToolReference PointToolDefault => new ToolReference(ProcessType.CenterPoint, 0);

        public ToolReference PointTool
        {
            get => _pointTool;
            // Assigning this does not update SelectedPointTool; that field is refreshed only when
            // SettingsSource is set.
            set => Set(() => PointTool, ref _pointTool, value);
        }

        /// <summary>
        /// Unlike the atomic values, the tool reference is read and written through the
        /// ToolReferenceXml object and element builders.
        /// </summary>
        public static readonly AtomicElement<ToolReference> PointToolElement = new AtomicElement<ToolReference>
        (
            atomicName: "_pointTool",
            defaultValue: PointToolDefault,
            new AtomicVersion<ToolReference>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.PointTool,
                mutator: ToolReferenceXml.ObjectBuilder.BuildObject,
                assigner: ToolReferenceXml.ElementBuilder.BuildElement
            )
        );
        

        /// <summary>
        /// Same lazy cache as PointTools, filtered by LineEntity instead, and with the same need
        /// for a non-null SettingsSource at first read.
        /// </summary>
        public IEnumerable<Tool> CrossTools => _crossTools ?? (_crossTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(LineEntity), SettingsSource.ToolCollection).ToList());

        public Tool SelectedCrossTool
        {
            get => _selectedCrossTool;
            set
            {
                // Mirrors SelectedPointTool: a non-null tool is written back through CrossTool,
                // and null leaves CrossTool unchanged.
                Set(() => SelectedCrossTool, ref _selectedCrossTool, value);
                if (value != null)
                {
                    CrossTool = SettingsSource.ToolCollection.GetToolReference(value);
                }
            }
        }

        /// <summary>
        /// Returns a new reference on each read, like PointToolDefault.
        /// </summary>
        public static ToolReference CrossToolDefault => new ToolReference(ProcessType.BasicEdge, 0);

        public ToolReference CrossTool
        {
            get => _crossTool;
            // Changing the reference does not re-resolve SelectedCrossTool until SettingsSource is
            // assigned again.
            set => Set(() => CrossTool, ref _crossTool, value);
        }

        /// <summary>
        /// Uses the same ToolReferenceXml builders as PointToolElement, under the CrossTool element
        /// name.
        /// </summary>
        public static readonly AtomicElement<ToolReference> CrossToolElement = new AtomicElement<ToolReference>
        (
            atomicName: "_crossTool",
            defaultValue: CrossToolDefault,
            new AtomicVersion<ToolReference>
            (
                formatVersion: 1,
                elementName: CrossesToPointsOptionsXml.Constants.V0001.CrossTool,
                mutator: ToolReferenceXml.ObjectBuilder.BuildObject,
                assigner: ToolReferenceXml.ElementBuilder.BuildElement
            )
        );


        #endregion

        #region Tool Fields

        /// <summary>
        /// Null until PointTools is first read; no member assigns it afterwards.
        /// </summary>
        private List<Tool> _pointTools;
        private Tool _selectedPointTool;

        /// <summary>
        /// Null until CrossTools is first read, then kept for the life of the instance.
        /// </summary>
        private List<Tool> _crossTools;
        private Tool _selectedCrossTool;

        #endregion

        #region Private Fields

        /// <summary>
        /// Initializers read the static defaults, which are set before any instance exists, so both
        /// constructors start from these values before overwriting them.
        /// </summary>
        private bool _convertCrossesToPoints = ConvertCrossesToPointsDefault;
        private double _radius = RadiusDefault;
        private double _radiusTolerance = RadiusToleranceDefault;
        private bool _useAnyRadius = UseAnyRadiusDefault;
        private double _rotation = RotationDefault;
        private double _rotationTolerance = RotationToleranceDefault;
        private bool _useAnyRotation = UseAnyRotationDefault;
        private bool _useAnyLayer = UseAnyLayerDefault;
        private double _perpendicularityTolerance = PerpendicularityToleranceDefault;
        private ToolReference _pointTool = PointToolDefault;
        private ToolReference _crossTool = CrossToolDefault;

        #endregion
    }
}
