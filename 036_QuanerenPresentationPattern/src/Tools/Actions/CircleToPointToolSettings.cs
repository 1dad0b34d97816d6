/*
 * Holds the options for turning circles into points and points into circles: two enable flags,
 * radius overrides with their values, a point rotation, and the tool each result uses. Each option
 * pairs a private field seeded from a static default with a property whose setter goes through
 * Set, and with a static AtomicElement. That element ties the field name to a version-1 XML name
 * and to the functions that read and build the value. A tool choice is stored as a ToolReference,
 * and PointTool and CircleTool resolve it against the tool collection of SettingsSource. Assigning
 * SettingsSource refreshes the filtered tool lists and re-resolves both references.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Pattern.Tools;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>Represents the tool settings for converting circles to points and points to circles.</summary>
    #region Obfuscation
    [global::System.Reflection.Obfuscation(Exclude = true)]
    #endregion
    public class CircleToPointToolSettings
        : EditingToolSettings
    {
        #region Tools
        public override Type ToolType { get { return typeof(Tool); } }
        /// <summary>
        /// Returns early without a source, because PointTools, CircleTools and both tool lookups
        /// all dereference SettingsSource. It first notifies the two filtered lists. It then
        /// resolves each stored reference through GetTool and assigns the result through the
        /// PointTool or CircleTool setter, which turns it back into a reference and falls back to
        /// the default when GetToolReference returns null.
        /// </summary>
        private void RefreshTools()
        {
            if (SettingsSource == null)
                return;
            RaisePropertyChanged(() => PointTools);
            RaisePropertyChanged(() => CircleTools);
            // A stored reference is null only if one was assigned through PointToolReference or
            // CircleToolReference; in that case the tool is left unresolved here.
            if (_pointToolReference != null)
                PointTool = SettingsSource.ToolCollection.GetTool(_pointToolReference);
            if (_circleToolReference != null)
                CircleTool = SettingsSource.ToolCollection.GetTool(_circleToolReference);
        }
        public override IPresentationSettingsSource SettingsSource
        {
            get { return base.SettingsSource; }
            // The base setter runs first so that RefreshTools sees the new source; in the reverse
            // order the lists and references would be rebuilt from the old one.
            set
            {
                base.SettingsSource = value;
                RefreshTools();
            }
        }
        #endregion

        #region Convert Circles Setting
        public bool IsConvertingCircles
        {
            get { return _isConvertingCircles; }
            // Set assigns the field and raises PropertyChanged only when the value actually
            // differs.
            set { Set(() => IsConvertingCircles, ref _isConvertingCircles, value); }
        }
        private bool _isConvertingCircles = IsConvertingCirclesDefault;
        /// <summary>
        /// The static default is declared above its AtomicElement because static readonly fields
        /// initialise in text order; declared below, the element would receive false rather than
        /// true.
        /// </summary>
        public static readonly bool IsConvertingCirclesDefault = true;
        /// <summary>
        /// Arguments are the backing field name, the default, and one AtomicVersion per format
        /// version. Version 1 reads the XML value as a boolean and writes it unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> IsConvertingCirclesElement =
        new AtomicElement<bool>(@"_isConvertingCircles",
            IsConvertingCirclesDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.IsConvertingCircles,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Point Radius Settings
        public bool OverridePointRadius
        {
            get { return _overridePointRadius; }
            set { Set(() => OverridePointRadius, ref _overridePointRadius, value); }
        }
        private bool _overridePointRadius = OverridePointRadiusDefault;
        public static readonly bool OverridePointRadiusDefault = true;
        public static readonly AtomicElement<bool> OverridePointRadiusElement =
        new AtomicElement<bool>(@"_overridePointRadius",
            OverridePointRadiusDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.OverridePointRadius,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });

        /// <summary>
        /// The radius is stored and saved whatever OverridePointRadius holds; this class does not
        /// link the two values.
        /// </summary>
        public double PointRadius
        {
            get { return _pointRadius; }
            set { Set(() => PointRadius, ref _pointRadius, value); }
        }
        private double _pointRadius = PointRadiusDefault;
        public static readonly double PointRadiusDefault = 0.5;
        public static readonly AtomicElement<double> PointRadiusElement =
        new AtomicElement<double>(@"_pointRadius",
            PointRadiusDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.PointRadius,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Point Rotation Settings
        /// <summary>
        /// The default is 0; the value is kept as given, with no wrapping or range applied here.
        /// </summary>
        public double PointRotation
        {
            get { return _pointRotation; }
            set { Set(() => PointRotation, ref _pointRotation, value); }
        }
        private double _pointRotation = PointRotationDefault;
        public static readonly double PointRotationDefault = 0;
        public static readonly AtomicElement<double> PointRotationElement =
        new AtomicElement<double>(@"_pointRotation",
            PointRotationDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.PointRotation,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Point Tool Settings
        /// <summary>
        /// Builds a new ToolReference, for Drill at index 0, on every read, so no default instance
        /// is shared between settings objects.
        /// </summary>
        public static ToolReference PointToolReferenceDefault
        {
            get
            {
                return new ToolReference(Quaneren.Core.Plotting.ProcessType.Drill, 0);
            }
        }
        public ToolReference PointToolReference
        {
            get { return _pointToolReference; }
            set { Set(() => PointToolReference, ref _pointToolReference, value); }
        }
        private ToolReference _pointToolReference = PointToolReferenceDefault;
        /// <summary>
        /// A ToolReference is an object rather than a primitive. For that reason the default is
        /// passed as a factory lambda, and the value is read and written by ToolReferenceXml
        /// instead of the atomic reader and builder.
        /// </summary>
        public static readonly AtomicElement<ToolReference> PointToolReferenceElement =
        new AtomicElement<ToolReference>(@"_pointToolReference",
            () => PointToolReferenceDefault,
            new[]
            {
                new AtomicVersion<ToolReference>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.PointToolReference,
                    ToolReferenceXml.ObjectBuilder.BuildObject,
                    ToolReferenceXml.ElementBuilder.BuildElement)
                    ,
            });

        /// <summary>
        /// Only tools of these process types are offered for points. The default process,
        /// Drill, must stay in this list so the default can appear in PointTools.
        /// </summary>
        public static IEnumerable<Quaneren.Core.Plotting.ProcessType> PointProcessTypes
        {
            // An iterator that yields Drill only. It is re-run on each enumeration, including once
            // per tool inside the PointTools filter.
            get
            {
                yield return Quaneren.Core.Plotting.ProcessType.Drill;
                yield break;
            }
        }
        /// <summary>
        /// The query is deferred: it runs against whatever the collection holds when it is
        /// enumerated, and it needs a non-null SettingsSource at that point.
        /// </summary>
        public IEnumerable<Tool> PointTools
        {
            get
            {
                return from tool in SettingsSource.ToolCollection
                       where
                       PointProcessTypes.Contains(tool.ProcessType)
                       select tool;
            }
        }
        /// <summary>
        /// The getter passes PointToolReferenceDefault to GetTool as the fallback. The setter
        /// writes the field directly instead of calling Set, so it always raises a change for
        /// PointToolReference, even when the value is equal, and raises none for PointTool itself.
        /// </summary>
        public Tool PointTool
        {
            get { return SettingsSource.ToolCollection.GetTool(_pointToolReference, PointToolReferenceDefault); }
            set { _pointToolReference = SettingsSource.ToolCollection.GetToolReference(value) ?? PointToolReferenceDefault; RaisePropertyChanged(() => PointToolReference); }
        }
        #endregion

        #region Convert Points Settings
        public bool IsConvertingPoints
        {
            get { return _isConvertingPoints; }
            set { Set(() => IsConvertingPoints, ref _isConvertingPoints, value); }
        }
        /// <summary>
        /// Enabled by default, like IsConvertingCircles, so both directions of conversion start on.
        /// </summary>
        private bool _isConvertingPoints = IsConvertingPointsDefault;
        public static readonly bool IsConvertingPointsDefault = true;
        public static readonly AtomicElement<bool> IsConvertingPointsElement =
        new AtomicElement<bool>(@"_isConvertingPoints",
            IsConvertingPointsDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.IsConvertingPoints,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Circle Radius Settings
        public bool OverrideCircleRadius
        {
            get { return _overrideCircleRadius; }
            set { Set(() => OverrideCircleRadius, ref _overrideCircleRadius, value); }
        }
        private bool _overrideCircleRadius = OverrideCircleRadiusDefault;
        public static readonly bool OverrideCircleRadiusDefault = true;
        public static readonly AtomicElement<bool> OverrideCircleRadiusElement =
        new AtomicElement<bool>(@"_overrideCircleRadius",
            OverrideCircleRadiusDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.OverrideCircleRadius,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });

        /// <summary>
        /// Defaults to 0.5, the same as PointRadius. It is stored regardless of
        /// OverrideCircleRadius.
        /// </summary>
        public double CircleRadius
        {
            get { return _circleRadius; }
            set { Set(() => CircleRadius, ref _circleRadius, value); }
        }
        private double _circleRadius = CircleRadiusDefault;
        public static readonly double CircleRadiusDefault = 0.5;
        public static readonly AtomicElement<double> CircleRadiusElement =
        new AtomicElement<double>(@"_circleRadius",
            CircleRadiusDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.CircleRadius,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Circle Tool Settings
        /// <summary>
        /// Builds a fresh reference to the Cut tool at index 0 on each read.
        /// </summary>
        public static ToolReference CircleToolReferenceDefault
        {
            get
            {
                return new ToolReference(Quaneren.Core.Plotting.ProcessType.Cut, 0);
            }
        }
        public ToolReference CircleToolReference
        {
            get { return _circleToolReference; }
            set { Set(() => CircleToolReference, ref _circleToolReference, value); }
        }
        private ToolReference _circleToolReference = CircleToolReferenceDefault;
        public static readonly AtomicElement<ToolReference> CircleToolReferenceElement =
        new AtomicElement<ToolReference>(@"_circleToolReference",
            () => CircleToolReferenceDefault,
            new[]
            {
                new AtomicVersion<ToolReference>(1,
                    CircleToPointToolSettingsXml.Constants.V0001.CircleToolReference,
                    ToolReferenceXml.ObjectBuilder.BuildObject,
                    ToolReferenceXml.ElementBuilder.BuildElement)
                    ,
            });

        /// <summary>
        /// Only tools of these process types are offered for circles. Cut, the default process,
        /// must stay in the list.
        /// </summary>
        public static IEnumerable<Quaneren.Core.Plotting.ProcessType> CircleProcessTypes
        {
            // Circles may take either a Drill or a Cut tool, so CircleTools is a superset of
            // PointTools for the same collection.
            get
            {
                yield return Quaneren.Core.Plotting.ProcessType.Drill;
                yield return Quaneren.Core.Plotting.ProcessType.Cut;
                yield break;
            }
        }
        public IEnumerable<Tool> CircleTools
        {
            get
            {
                return from tool in SettingsSource.ToolCollection
                       where
                       CircleProcessTypes.Contains(tool.ProcessType)
                       select tool;
            }
        }
        /// <summary>
        /// This mirrors PointTool. The getter falls back to CircleToolReferenceDefault, and the
        /// setter raises a change only for CircleToolReference.
        /// </summary>
        public Tool CircleTool
        {
            get { return SettingsSource.ToolCollection.GetTool(_circleToolReference, CircleToolReferenceDefault); }
            set { _circleToolReference = SettingsSource.ToolCollection.GetToolReference(value) ?? CircleToolReferenceDefault; RaisePropertyChanged(() => CircleToolReference); }
        }
        #endregion
    }
}
