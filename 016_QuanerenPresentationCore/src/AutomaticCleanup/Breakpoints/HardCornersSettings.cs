/*
 * Editable, bindable copy of a HardCorners value with three double settings. Each setter stores
 * the value and raises PropertyChanged unless Locked, in which case the assignment is dropped;
 * unlike the angle setters in BreakpointsSettings, an unchanged value still raises the
 * notification. GetImmutable builds a new HardCorners from the fields, and Clone passes that
 * snapshot back through the constructor with the same source and lock state.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  [Obfuscation(Exclude = true)]
  public class HardCornersSettings : AutomaticCleanupSettingsBase
  {
    /// <summary>
    /// Passes true as the enabled flag to the base because this group has no enabled value of its
    /// own.
    /// </summary>
    public HardCornersSettings(IPresentationUnitSettings settingsSource, HardCorners hardCorners, bool locked) : base(settingsSource, locked, true)
    {
      _minCurveOffset       = hardCorners.MinCurveOffset;
      _shortestFeatureLength = hardCorners.ShortestFeatureLength;
      _smallestCornerRadius  = hardCorners.SmallestCornerRadius;
    }

    private double _minCurveOffset;
    public double MinCurveOffset
    {
      get { return _minCurveOffset;}
      set
      {
        if( !Locked)
        {
          _minCurveOffset = value;
          RaisePropertyChanged(()=>MinCurveOffset);
        }
      }
    }

    private double _shortestFeatureLength;
    public double ShortestFeatureLength
    {
      get { return _shortestFeatureLength;}
      set
      {
        if( !Locked)
        {
          _shortestFeatureLength  = value;
          RaisePropertyChanged(()=>ShortestFeatureLength);
        }
      }
    }

    private double _smallestCornerRadius;
    public double SmallestCornerRadius
    {
      get { return _smallestCornerRadius; }
      set
      {
        if( !Locked)
        {
          _smallestCornerRadius = value;
          RaisePropertyChanged( () => SmallestCornerRadius);
        }
      }
    }

    public HardCorners GetImmutable()
    {
      return new HardCorners( _minCurveOffset, _smallestCornerRadius, _shortestFeatureLength);
    }

    public HardCornersSettings Clone()
    {
      var h = GetImmutable();
      return new HardCornersSettings( SettingsSource, h, Locked);
    }
  }
}
