/*
 * Editable settings for the simple optimize step, seeded from AutomaticReplacementSimple. Both
 * setters clamp their input into a fixed range, then check Locked and whether the clamped value
 * differs enough to count as a change before notifying. GetImmutable and Clone round-trip through
 * AutomaticReplacementSimple as the other settings groups do.
 */
using System;
using Quaneren.Core.Mathematics;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.SimpleOptimize
{
  public class SimpleOptimizeSettings : AutomaticCleanupSettingsBase
  {
    public SimpleOptimizeSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementSimple simpleSettings, bool locked)
      : base(settingsSource, locked, simpleSettings.Enabled)
    {
      _thinningTolerance  = simpleSettings.ThinningTolerance;
      _breakAngle         = simpleSettings.BreakAngle;
    }

    public static double MinimumMaximumError => 0.01;
    public static double MaximumMaximumError => 1.0;

    private double _thinningTolerance;
    public double ThinningTolerance
    {
      get { return _thinningTolerance; }
      set
      {
        // Clamps into [0.01, 1.0]: 5 becomes 1.0 and 0.001 becomes 0.01; a clamped result within
        // 0.000001 of the current value raises nothing.
        double tolerance = Math.Min(Math.Max(value, SimpleOptimizeSettings.MinimumMaximumError),
                                                        SimpleOptimizeSettings.MaximumMaximumError);
         if (!Locked && Math.Abs(tolerance - _thinningTolerance) > 0.000001)
        {
          this._thinningTolerance = tolerance;
          RaisePropertyChanged(()=>ThinningTolerance);
        }
      }
    }

    private double _breakAngle;

    public double BreakAngle
    {
      get { return _breakAngle; }
      set
      {
        // Bounds are ToRadians(1.0) and ToRadians(180.0); changes of 0.001 or less are ignored.
        // The constructor copies BreakAngle without clamping.
        var angleValue     = Math.Max(CallabexMath.ToRadians(1.0), value);
        angleValue        = Math.Min(CallabexMath.ToRadians(180.0), angleValue);
        if(!Locked && Math.Abs(angleValue - _breakAngle) > 0.001)
        {
          _breakAngle = angleValue;
          RaisePropertyChanged(()=> BreakAngle);
        }
      }
    }

    public AutomaticReplacementSimple GetImmutable()
    {
      return new AutomaticReplacementSimple(Enabled, _thinningTolerance, _breakAngle);
    }

    public SimpleOptimizeSettings Clone()
    {
      var s = GetImmutable();
      return new SimpleOptimizeSettings( this.SettingsSource, s, Locked);
    }
  }
}
