/*
 * Describes the filter part of a replacement configuration: an on/off flag, a rejoin flag, and two
 * nested filters, one for point spacing and one for inline points. BlipFilter holds a smallest
 * feature length and an offset distance ratio in the same style. Each class is a read-only data
 * contract filled by its constructor or by stored data. Each Clone builds a new instance with the
 * same values.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.PatternOptimizationEngine
{
  [DataContract(Name = "Filters", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class AutomaticReplacementFilters
  {
    /// <summary>
    /// Stored order follows the Order values, not the declarations: Enabled, Doubles, Inline, then
    /// RejoinAllPolylines.
    /// </summary>
    [DataMember(Name = "Enabled", Order = 0)]
    private bool _enabled;
    [DataMember(Name = "RejoinAllPolylines", Order = 3)]
    private bool _rejoinAllPolylines;
    /// <summary>
    /// The point-spacing filter is stored under the element name Doubles, and that name, not the
    /// field name, is what must match existing data.
    /// </summary>
    [DataMember(Name = "Doubles", Order = 1)]
    private PointSpacingFilter _pointSpacing;
    [DataMember(Name = "Inline", Order = 2)]
    private InlineFilter _inline;

    public bool Enabled { get => _enabled; }
    public bool RejoinAllPolylines { get => _rejoinAllPolylines;}
    public PointSpacingFilter PointSpacing { get => _pointSpacing; }
    public InlineFilter Inline { get => _inline; }

    private AutomaticReplacementFilters() { }

    /// <summary>
    /// rejoinAllPolylines is the second argument even though it is stored last.
    /// </summary>
    public AutomaticReplacementFilters(bool enabled, bool rejoinAllPolylines,
      PointSpacingFilter pointSpacing, InlineFilter inline)
    {
      _enabled = enabled;
      _rejoinAllPolylines = rejoinAllPolylines;
      _pointSpacing = pointSpacing;
      _inline = inline;
    }

    public AutomaticReplacementFilters Clone()
    {
      return new AutomaticReplacementFilters(_enabled, _rejoinAllPolylines, _pointSpacing, _inline);
    }
  }

  [Obfuscation(Exclude = true)]
  [DataContract(Name = "PointSpacingFilter", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  public class PointSpacingFilter
  {
    /// <summary>
    /// Order starts at 1 here, but only the relative order matters, so MinPointSpacing,
    /// ConditionalMinPointSpacing and MaxDeviation are stored in that sequence.
    /// </summary>
    [DataMember(Name = "MinPointSpacing", Order = 1)]
    private double _minPointSpacing;
    [DataMember(Name = "ConditionalMinPointSpacing", Order = 2)]
    private double _conditionalMinPointSpacing;
    [DataMember(Name = "MaxDeviation", Order = 3)]
    private double _maxDeviation;

    public double MinPointSpacing { get => _minPointSpacing; }
    public double ConditionalMinPointSpacing { get => _conditionalMinPointSpacing; }
    public double MaxDeviation { get => _maxDeviation; }

    private PointSpacingFilter() { }

    /// <summary>
    /// Nothing relates ConditionalMinPointSpacing to MinPointSpacing or limits MaxDeviation; all
    /// three values are kept as given.
    /// </summary>
    public PointSpacingFilter(double minPointSpacing, 
      double conditionalMinPointSpacing, double maxDeviation)
    {
      _minPointSpacing = minPointSpacing;
      _conditionalMinPointSpacing = conditionalMinPointSpacing;
      _maxDeviation = maxDeviation;
    }

    public PointSpacingFilter Clone()
    {
      return new PointSpacingFilter(_minPointSpacing, 
        _conditionalMinPointSpacing, _maxDeviation);
    }

  }

  [Obfuscation(Exclude = true)]
  [DataContract(Name = "InlineFilter", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  public class InlineFilter
  {
    [DataMember(Name = "OffsetThreshold", Order = 0)]
    private double _offsetThreshold;
    [DataMember(Name = "RatioThreshold", Order = 1)]
    private double _ratioThreshold;

    public double OffsetThreshold { get => _offsetThreshold; }
    public double RatioThreshold { get => _ratioThreshold; }

    private InlineFilter() { }

    /// <summary>
    /// Both thresholds are stored without range checks.
    /// </summary>
    public InlineFilter(double offsetThreshold, double ratioThreshold)
    {
      _offsetThreshold = offsetThreshold;
      _ratioThreshold = ratioThreshold;
    }

    public InlineFilter Clone()
    {
      return new InlineFilter(_offsetThreshold, _ratioThreshold);
    }
  }

  [Obfuscation(Exclude = true)]
  [DataContract(Name = "BlipFilter", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  public class BlipFilter
  {
    [DataMember(Name = "SmallestFeatureLength", Order = 0)]
    private double _smallestLength;
    [DataMember(Name = "OffsetDistanceRatio", Order = 1)]
    private double _offsetDistanceRatio;

    public double SmallestLength { get => _smallestLength; }
    public double OffsetDistanceRatio { get => _offsetDistanceRatio; }

    private BlipFilter() { }

    /// <summary>
    /// The first argument, named offsetThreshold, becomes SmallestLength, and the second,
    /// ratioThreshold, becomes OffsetDistanceRatio. SmallestLength is stored under the element name
    /// SmallestFeatureLength.
    /// </summary>
    public BlipFilter(double offsetThreshold, double ratioThreshold)
    {
      _smallestLength = offsetThreshold;
      _offsetDistanceRatio = ratioThreshold;
    }

    public BlipFilter Clone()
    {
      return new BlipFilter(_smallestLength, _offsetDistanceRatio);
    }
  }

}
