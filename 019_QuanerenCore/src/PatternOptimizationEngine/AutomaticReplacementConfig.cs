/*
 * Holds the smoothing and simplification settings for automatic replacement, stored with
 * DataContractSerializer through private fields and exposed through read-only properties.
 * AutomaticReplacementSmoothing owns four SmoothingSegment instances (lines, fillets, arcs,
 * curves), and its Clone copies each of them, so a cloned configuration shares no mutable objects
 * with the source. Validation is light: AutomaticReplacementSimple repairs a non-positive break
 * angle after deserialization, and AutomaticReplacementSmoothing raises the arc join tolerance to
 * a floor in its constructor.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// The contract Name and Namespace, not the C# names, decide the XML element names, so the
    /// class can be renamed without breaking stored settings as long as these values stay.
    /// </summary>
    [DataContract(Name = "Simple", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
    [Obfuscation(Exclude = true)]
    public class AutomaticReplacementSimple
    {
        /// <summary>
        /// The private fields are what get serialized, each with an explicit Name and Order.
        /// Renaming a field leaves existing data readable, but changing a Name or an Order changes
        /// the stored format.
        /// </summary>
        [DataMember(Name = "Enabled", Order = 0)]
        private bool _enabled;
        [DataMember(Name = "ThinningTolerance", Order = 1)]
        private double _thinningTolerance;
        [DataMember(Name = "BreakAngle", Order = 2)]
        private double _breakAngle;

        public bool Enabled => _enabled;
        public double ThinningTolerance => _thinningTolerance;
        public double BreakAngle => _breakAngle;

        /// <summary>
        /// Being private, this constructor forces outside callers to supply all three values.
        /// </summary>
        private AutomaticReplacementSimple() { }

        public AutomaticReplacementSimple(bool enabled, double thinningTolerance, double breakAngle)
        {
            _enabled = enabled;
            _thinningTolerance = thinningTolerance;
            _breakAngle = breakAngle;
        }

        /// <summary>
        /// Every field is a value type, so a new instance built from the same three values is a
        /// full, independent copy.
        /// </summary>
        public AutomaticReplacementSimple Clone()
        {
            return new AutomaticReplacementSimple(_enabled, _thinningTolerance, _breakAngle);
        }

        /// <summary>
        /// A break angle of zero or less, including one left at 0 because the element was missing,
        /// is replaced with the fixed default. A NaN fails the &lt;= test and is kept as it is.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            if (_breakAngle <= 0)
            {
                _breakAngle = 0.5235987755982988;
            }
        }
    }

    /// <summary>
    /// Automatic Replacement Config
    /// </summary>
    [DataContract(Name = "Smoothing", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
    [Obfuscation(Exclude = true)]
    public class AutomaticReplacementSmoothing
    {
        /// <summary>
        /// This is the lowest value the constructor accepts for the arc join tolerance.
        /// </summary>
        public const double MinimumArcJoinTolerance = 0.0174532925199433;

        [DataMember(Name = "Enabled", Order = 0)]
        private bool _enabled;
        [DataMember(Name = "ReplacementMode", Order = 1)]
        private ReplaceMode _replacementMode;
        [DataMember(Name = "Lines", Order = 2)]
        private SmoothingSegment _lines;
        [DataMember(Name = "Fillets", Order = 3)]
        private SmoothingSegment _fillets;
        [DataMember(Name = "Arcs", Order = 4)]
        private SmoothingSegment _arcs;
        [DataMember(Name = "Curves", Order = 5)]
        private SmoothingSegment _curves;
        [DataMember(Name = "ReplaceArcsWithCurves", Order = 6)]
        private bool _replaceArcsWithCurves;
        [DataMember(Name = "ArcReplacementMode", Order = 7)]
        private ReplaceMode _arcReplacementMode;
        [DataMember(Name = "JoinArcs", Order = 8)]
        private bool _joinArcs;
        [DataMember(Name = "ArcJoinTolerance", Order = 9)]
        private double _arcJoinTolerance;

        public bool Enabled => _enabled;
        public ReplaceMode ReplacementMode => _replacementMode;
        public bool ReplaceArcsWithCurves => _replaceArcsWithCurves;
        public ReplaceMode ArcReplacementMode => _arcReplacementMode;
        public bool JoinArcs => _joinArcs;
        public double ArcJoinTolerance => _arcJoinTolerance;
        public SmoothingSegment Lines => _lines;
        public SmoothingSegment Fillets => _fillets;
        public SmoothingSegment Arcs => _arcs;
        public SmoothingSegment Curves => _curves;

        /// <summary>
        /// Default is an alias that shares value 0 with Spline, not a third member, so a comparison
        /// against either name gives the same result.
        /// </summary>
        [DataContract(Name = "ReplaceMode", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
        public enum ReplaceMode
        {
            [EnumMember]
            Spline = 0,
            [EnumMember]
            Bezier = 1,
            Default = Spline
        }

        private AutomaticReplacementSmoothing() { }

        /// <summary>
        /// The segment objects are stored by reference as passed, so the caller must not mutate
        /// them afterwards if it expects this instance to stay unchanged.
        /// </summary>
        public AutomaticReplacementSmoothing(
            bool enabled,
            ReplaceMode replacementMode,
            SmoothingSegment lines, SmoothingSegment fillets, SmoothingSegment arcs, SmoothingSegment curves,
            bool replaceArcsWithCurves,
            ReplaceMode arcReplacementMode,
            bool joinArcs,
            double arcJoinTolerance)
        {
            _enabled = enabled;
            _replacementMode = replacementMode;
            _lines = lines;
            _fillets = fillets;
            _arcs = arcs;
            _curves = curves;
            _replaceArcsWithCurves = replaceArcsWithCurves;
            _arcReplacementMode = arcReplacementMode;
            _joinArcs = joinArcs;
            // Smaller tolerances are raised to the minimum: 0.001 becomes MinimumArcJoinTolerance,
            // while 0.05 is kept. DataContractSerializer does not run this constructor, so a
            // deserialized value goes straight into the field without this floor.
            _arcJoinTolerance = Math.Max(arcJoinTolerance, MinimumArcJoinTolerance);
        }

        /// <summary>
        /// Each segment is cloned before the constructor is called, so the copy shares no segment
        /// objects with the source. All four segments must be non-null, or the Clone calls throw.
        /// </summary>
        public AutomaticReplacementSmoothing Clone()
        {
            var l = _lines.Clone();
            var f = _fillets.Clone();
            var a = _arcs.Clone();
            var c = _curves.Clone();
            return new AutomaticReplacementSmoothing(_enabled, _replacementMode, l, f, a, c,
                _replaceArcsWithCurves,
                _arcReplacementMode,
                _joinArcs,
                _arcJoinTolerance);
        }
    }

    /// <summary>
    /// Per-segment-kind smoothing settings: an enabled flag plus an average and a maximum
    /// deviation, stored without any range checks.
    /// </summary>
    [DataContract(Name = "SmoothingSegment", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
    public class SmoothingSegment
    {
        [DataMember(Name = "Enabled", Order = 0)]
        private bool _enabled;
        [DataMember(Name = "AverageDeviation", Order = 1)]
        private double _avgDeviation;
        [DataMember(Name = "MaxDeviation", Order = 2)]
        private double _maxDeviation;

        public bool Enabled => _enabled;
        public double AverageDeviation => _avgDeviation;
        public double MaxDeviation => _maxDeviation;

        private SmoothingSegment() { }

        public SmoothingSegment(bool enabled, double avgDeviation, double maxDeviation)
        {
            _enabled = enabled;
            _avgDeviation = avgDeviation;     
            _maxDeviation = maxDeviation;
        }

        /// <summary>
        /// All three fields are value types, so this returns a complete copy.
        /// </summary>
        public SmoothingSegment Clone()
        {
            return new SmoothingSegment(_enabled, _avgDeviation, _maxDeviation);
        }
    }
}
