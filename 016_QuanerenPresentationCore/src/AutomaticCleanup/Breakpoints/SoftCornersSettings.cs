/*
 * Editable, bindable copy of a SoftCorners value: four doubles plus two bools that switch the long
 * curve offset and the seam allowances. Setters store the value and raise PropertyChanged only
 * while not Locked, and they notify even when the value is unchanged. GetImmutable packs the six
 * fields into a new SoftCorners, and Clone turns that snapshot back into a new settings object
 * with the same source and lock state.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  [Obfuscation(Exclude = true)]
  public class SoftCornersSettings : AutomaticCleanupSettingsBase
  {
    /// <summary>
    /// The base enabled flag is always true here; the two bool fields carry this group's own on/off
    /// switches.
    /// </summary>
    public SoftCornersSettings(IPresentationUnitSettings settingsSource, SoftCorners softCorners, bool locked) : base(settingsSource, locked, true)
    {
      _maxCurveOffset        = softCorners.MaxCurveOffset;
      _minRadiusRatio        = softCorners.MinRadiusRatio;
      _seamAllowances        = softCorners.SeamAllowances;
      _seamAllowanceEnabled  = softCorners.SeamAllowanceEnabled;
      _longCurveOffsetEnabled = softCorners.LongCurveOffsetEnabled;
      _longCurveOffset       = softCorners.LongCurveOffset;
    }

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

    private double _minRadiusRatio;
    public double MinRadiusRatio
    {
      get { return _minRadiusRatio;}
      set
      {
        if( !Locked)
        {
          _minRadiusRatio = value;
          RaisePropertyChanged(()=>MinRadiusRatio);
        }
      }
    }

    /// <summary>
    /// Only stored here; no setter ties it to LongCurveOffset, so either can change while the other
    /// stays as it is.
    /// </summary>
    private bool _longCurveOffsetEnabled;
    public bool LongCurveOffsetEnabled
    {
      get { return _longCurveOffsetEnabled ;}
      set
      {
        if( !Locked)
        {
          _longCurveOffsetEnabled = value;
          RaisePropertyChanged( () => LongCurveOffsetEnabled);
        }
      }
    }

    private double _longCurveOffset;
    public double LongCurveOffset
    {
      get { return _longCurveOffset;}
      set
      {
        if( !Locked)
        {
          _longCurveOffset = value;
          RaisePropertyChanged(()=>LongCurveOffset);
        }
      }
    }

    private double _seamAllowances;
    public double SeamAllowances
    {
      get { return _seamAllowances; }
      set
      {
        if( !Locked)
        {
          _seamAllowances = value;
          RaisePropertyChanged(()=>SeamAllowances);
        }
      }
    }

    /// <summary>
    /// Paired with SeamAllowances the same way LongCurveOffsetEnabled pairs with LongCurveOffset;
    /// neither setter checks the other.
    /// </summary>
    private bool _seamAllowanceEnabled;
    public bool SeamAllowanceEnabled
    {
      get { return _seamAllowanceEnabled;}
      set
      {
        if( !Locked)
        {
          _seamAllowanceEnabled = value;
          RaisePropertyChanged( () => SeamAllowanceEnabled);
        }
      }
    }

    public SoftCorners GetImmutable()
    {
      return new SoftCorners( _maxCurveOffset, _minRadiusRatio, _longCurveOffset,
        _longCurveOffsetEnabled, _seamAllowances, _seamAllowanceEnabled);
    }

    public SoftCornersSettings Clone()
    {
      var s = GetImmutable();
      return new SoftCornersSettings( SettingsSource, s, Locked);
    }
  }
}
