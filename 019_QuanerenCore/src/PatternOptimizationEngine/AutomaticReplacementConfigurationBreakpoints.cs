/*
 * Describes the breakpoint part of a replacement configuration: an on/off flag, three angle
 * values, and three nested groups of limits for transitions, soft corners and hard corners. Every
 * class is a read-only data contract whose values come from its constructor or from stored data.
 * Each class offers Clone to build a new instance from its current values.
 * AutomaticReplacementConfiguration holds one AutomaticReplacementBreakpoints and copies it
 * through Clone.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.PatternOptimizationEngine
{
  [DataContract(Name = "Breakpoints", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class AutomaticReplacementBreakpoints
  {
    /// <summary>
    /// The Order values 0 to 6 fix the element sequence in stored data, whatever order the fields
    /// are declared in.
    /// </summary>
    [DataMember(Name = "Enabled", Order = 0)]
    private bool _enabled;
    [DataMember(Name = "TransitionAngle", Order = 1)]
    private double _transitionAngle;
    [DataMember(Name = "CornerAngle", Order = 2)]
    private double _cornerAngle;
    [DataMember(Name = "AbsoluteCorner", Order = 3)]
    private double _absoluteCorner;
    [DataMember(Name = "Transitions", Order = 4)]
    private Transitions _transitions;
    [DataMember(Name = "SoftCorners", Order = 5)]
    private SoftCorners _softCorners;
    [DataMember(Name = "HardCorners", Order = 6)]
    private HardCorners _hardCorners;

    public bool Enabled { get => _enabled; }
    public double TransitionAngle { get => _transitionAngle; }
    public double CornerAngle { get => _cornerAngle; }
    public double AbsoluteCorner { get => _absoluteCorner; }
    public Transitions Transitions { get => _transitions; }
    public SoftCorners SoftCorners { get => _softCorners; }
    public HardCorners HardCorners { get => _hardCorners; }

    private AutomaticReplacementBreakpoints() { }

    /// <summary>
    /// Arguments map one to one onto the fields, in the same order as their Order values.
    /// </summary>
    public AutomaticReplacementBreakpoints(bool enabled, 
      double transitionAngle, double cornerAngle, double absoluteCorner, 
      Transitions transitions, SoftCorners softCorners, HardCorners hardCorners)
    {
      _enabled = enabled;
      _transitionAngle = transitionAngle;
      _cornerAngle = cornerAngle;
      _absoluteCorner = absoluteCorner;
      _transitions = transitions;
      _softCorners = softCorners;
      _hardCorners = hardCorners;
    }

    /// <summary>
    /// Builds a new instance holding the same enabled flag, the same three angle values and the
    /// same nested objects.
    /// </summary>
    public AutomaticReplacementBreakpoints Clone()
    {
      return new AutomaticReplacementBreakpoints(_enabled, _transitionAngle, _cornerAngle, _absoluteCorner, _transitions, _softCorners, _hardCorners);
    }
  }

  /// <summary>
  /// Limits for hard corners. The stored element is named HardCorner, and existing data only loads
  /// while that name and the member names stay as they are.
  /// </summary>
  [DataContract(Name = "HardCorner", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class HardCorners
  {
    /// <summary>
    /// These members have no Order, so the data contract serializer writes them in alphabetical
    /// order of element name, not declaration order.
    /// </summary>
    [DataMember(Name = "MinCurveOffset")]
    private double _minCurveOffset;
    [DataMember(Name = "SmallestCornerRadius")]
    private double _smallestCornerRadius;
    [DataMember(Name = "ShortestFeatureLength")]
    private double _shortestFeatureLength;

    public double MinCurveOffset { get => _minCurveOffset; }
    public double SmallestCornerRadius { get => _smallestCornerRadius; }
    public double ShortestFeatureLength { get => _shortestFeatureLength; }

    private HardCorners() { }

    /// <summary>
    /// The third argument, named shortestFeature, becomes ShortestFeatureLength.
    /// </summary>
    public HardCorners(double minCurveOffset, double smallestCornerRadius, double shortestFeature)
    {
      _minCurveOffset = minCurveOffset;
      _smallestCornerRadius = smallestCornerRadius;
      _shortestFeatureLength = shortestFeature;
    }

    public HardCorners Clone()
    {
      return new HardCorners(_minCurveOffset, _smallestCornerRadius, _shortestFeatureLength);
    }
  }

  /// <summary>
  /// Limits for soft corners, including two optional offsets, each paired with its own enabled
  /// flag.
  /// </summary>
  [DataContract(Name = "SoftCorner", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class SoftCorners
  {
    [DataMember(Name = "MaxCurveOffset")]
    private double _maxCurveOffset;
    [DataMember(Name = "MinRadiusRatio")]
    private double _minRadiusRatio;
    /// <summary>
    /// The stored names SeamAllowences and SeamAllowenceEnabled differ from the field names, and
    /// existing data only maps onto these fields while the stored names stay.
    /// </summary>
    [DataMember(Name = "SeamAllowences")]
    private double _seamAllowances;
    [DataMember(Name = "SeamAllowenceEnabled")]
    private bool _seamAllowanceEnabled;
    [DataMember(Name = "LongCurveOffset")]
    private double _longCurveOffset;
    [DataMember(Name = "LongCurveOffsetEnabled")]
    private bool _longCurveOffsetEnabled;

    public double MaxCurveOffset { get => _maxCurveOffset; }
    public double MinRadiusRatio { get => _minRadiusRatio; }
    public double SeamAllowances { get => _seamAllowances; }
    public bool SeamAllowanceEnabled { get => _seamAllowanceEnabled; }
    public double LongCurveOffset { get => _longCurveOffset; }
    public bool LongCurveOffsetEnabled { get => _longCurveOffsetEnabled; }

    private SoftCorners() { }

    /// <summary>
    /// The parameter order differs from the field order: the long-curve offset and its flag come
    /// before the seam allowance and its flag, so callers must pass them in that sequence.
    /// </summary>
    public SoftCorners(double maxCurveOffset, double minRadiusRatio, 
      double longCurveOffset, bool longCurveOffsetEnabled, 
      double seamAllowances, bool seamAllowanceEnabled)
    {
      _maxCurveOffset = maxCurveOffset;
      _minRadiusRatio = minRadiusRatio;
      _seamAllowances = seamAllowances;
      _seamAllowanceEnabled = seamAllowanceEnabled;
      _longCurveOffsetEnabled = longCurveOffsetEnabled;
      _longCurveOffset = longCurveOffset;
    }

    /// <summary>
    /// Passes the values back in constructor parameter order, not field order, so each value lands
    /// in its own field again.
    /// </summary>
    public SoftCorners Clone()
    {
      return new SoftCorners(_maxCurveOffset, _minRadiusRatio, 
        _longCurveOffset, _longCurveOffsetEnabled, 
        _seamAllowances, _seamAllowanceEnabled);
    }
  }

  /// <summary>
  /// Limits for transitions: a maximum curve offset and two minimum ratios, stored under the
  /// element name Transition.
  /// </summary>
  [DataContract(Name = "Transition", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class Transitions
  {
    [DataMember(Name = "MaxCurveOffset")]
    private double _maxCurveOffset;
    [DataMember(Name = "MinSegmentLengthRatio")]
    private double _minSegmentLengthRatio;
    [DataMember(Name = "MinLocalRadiusRatio")]
    private double _minLocalRadiusRatio;

    public double MaxCurveOffset { get => _maxCurveOffset; }
    public double MinSegmentLengthRatio { get => _minSegmentLengthRatio; }
    public double MinLocalRadiusRatio { get => _minLocalRadiusRatio; }

    private Transitions() { }

    /// <summary>
    /// The values are assigned one to one with no range checks, so any double, including a negative
    /// value or NaN, is kept as given.
    /// </summary>
    public Transitions(double maxCurveOffset, double minSegmentLengthRatio, double minLocalRadiusRatio)
    {
      _maxCurveOffset = maxCurveOffset;
      _minSegmentLengthRatio = minSegmentLengthRatio;
      _minLocalRadiusRatio = minLocalRadiusRatio;
    }

    public Transitions Clone()
    {
      return new Transitions(_maxCurveOffset, _minSegmentLengthRatio, _minLocalRadiusRatio);
    }
  }
}
