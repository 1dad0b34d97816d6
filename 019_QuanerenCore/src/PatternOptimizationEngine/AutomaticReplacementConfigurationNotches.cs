/*
 * Describes the notch part of a replacement configuration: an on/off flag and three
 * minimum/maximum ranges, for slit notch length and for vee notch width and depth. Both classes
 * are read-only data contracts, and Clone builds a new instance with the same values.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.PatternOptimizationEngine
{
  [DataContract(Name = "Notches", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  public class AutomaticReplacementNotches
  {
    [DataMember(Name = "Enabled", Order = 0)]
    private bool _enabled;
    /// <summary>
    /// Each range is a NotchLimits pair, stored after Enabled in the Order given, 1 to 3.
    /// </summary>
    [DataMember(Name = "SlitNotchLength", Order = 1)]
    private NotchLimits _slitNotchLength;
    [DataMember(Name = "VeeNotchWidth", Order = 2)]
    private NotchLimits _veeNotchWidth;
    [DataMember(Name = "VeeNotchDepth", Order = 3)]
    private NotchLimits _veeNotchDepth;

    public bool Enabled { get => _enabled; }
    public NotchLimits SlitNotchLength { get => _slitNotchLength; }
    public NotchLimits VeeNotchWidth { get => _veeNotchWidth; }
    public NotchLimits VeeNotchDepth { get => _veeNotchDepth; }

    private AutomaticReplacementNotches() { }

    public AutomaticReplacementNotches(bool enabled, NotchLimits slitNotchLength, NotchLimits veeNotchWidth, NotchLimits veeNotchDepth)
    {
      _enabled = enabled;
      _slitNotchLength = slitNotchLength;
      _veeNotchWidth = veeNotchWidth;
      _veeNotchDepth = veeNotchDepth;
    }

    public AutomaticReplacementNotches Clone()
    {
      return new AutomaticReplacementNotches(_enabled, _slitNotchLength, _veeNotchWidth, _veeNotchDepth);
    }
  }

  /// <summary>
  /// A minimum and maximum pair stored as Minimum then Maximum. The constructor does not compare
  /// the two, so a swapped pair is kept as given.
  /// </summary>
  [DataContract(Name = "NotchLimits", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  public class NotchLimits
  {
    [DataMember(Name = "Minimum", Order = 0)]
    private double _minimum;
    [DataMember(Name = "Maximum", Order = 1)]
    private double _maximum;

    public double Minimum { get => _minimum; }
    public double Maximum { get => _maximum; }

    private NotchLimits() { }

    public NotchLimits(double minimum, double maximum)
    {
      _minimum = minimum;
      _maximum = maximum;
    }

    public NotchLimits Clone()
    {
      return new NotchLimits(_minimum, _maximum);
    }
  }
}
