/*
 * Editable, bindable copy of a Transitions value with three double settings. Each setter stores
 * the value and raises PropertyChanged unless Locked, when the assignment is ignored; an equal
 * value still notifies. GetImmutable builds a new Transitions from the fields, and Clone passes it
 * back through the constructor with the same source and lock state.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  [Obfuscation(Exclude = true)]
  public class TransitionsSettings : AutomaticCleanupSettingsBase
  {
    /// <summary>
    /// The base enabled flag is always true; this group has no enabled value of its own.
    /// </summary>
    public TransitionsSettings(IPresentationUnitSettings settingsSource, Transitions transitions, bool locked) : base(settingsSource, locked, true)
    {
      _maxCurveOffset         = transitions.MaxCurveOffset;
      _minSegmentLengthRatio  = transitions.MinSegmentLengthRatio;
      _minLocalRadiusRatio    = transitions.MinLocalRadiusRatio;
    }

    /// <summary>
    /// No range check: any double, including a negative one or NaN, is accepted while unlocked.
    /// </summary>
    private double _maxCurveOffset;
    public double MaxCurveOffset
    {
      get { return _maxCurveOffset;}
      set
      {
        if( !Locked)
        {
          _maxCurveOffset = value;
          RaisePropertyChanged(()=>MaxCurveOffset);
        }
      }
    }

    private double _minSegmentLengthRatio;
    public double MinSegmentLengthRatio
    {
      get { return _minSegmentLengthRatio;}
      set
      {
        if( !Locked)
        {
          _minSegmentLengthRatio = value;
          RaisePropertyChanged(()=>MinSegmentLengthRatio);
        }
      }
    }

    private double _minLocalRadiusRatio;
    public double MinLocalRadiusRatio
    {
      get { return _minLocalRadiusRatio;}
      set
      {
        if( !Locked)
        {
          _minLocalRadiusRatio = value;
          RaisePropertyChanged(()=>MinLocalRadiusRatio);
        }
      }
    }

    public Transitions GetImmutable()
    {
      return new Transitions( _maxCurveOffset, _minSegmentLengthRatio, _minLocalRadiusRatio);
    }

    /// <summary>
    /// Round-trips through GetImmutable, so the copy shares no mutable state with this instance.
    /// </summary>
    public TransitionsSettings Clone()
    {
      var t =   GetImmutable();
      return new TransitionsSettings( SettingsSource, t, Locked);
    }
  }
}
