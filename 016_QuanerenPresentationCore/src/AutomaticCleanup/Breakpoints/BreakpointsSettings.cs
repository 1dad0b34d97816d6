/*
 * Editable mirror of an AutomaticReplacementBreakpoints value. The constructor copies the three
 * angles and wraps the transitions, soft-corner and hard-corner parts in their own settings
 * objects, all sharing one settings source and lock flag. Setters change nothing while Locked and
 * notify bindings on a change. GetImmutable rebuilds the immutable value from the current fields
 * and children, and Clone runs that snapshot back through the constructor, giving a fresh tree of
 * settings objects.
 */
using System;
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  [Obfuscation(Exclude = true)]
  public class BreakpointsSettings : AutomaticCleanupSettingsBase
  {
    /// <summary>
    /// Enabled comes from the breakpoints value, while each child group is built enabled; the same
    /// locked flag is handed down so the whole group locks together.
    /// </summary>
    public BreakpointsSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementBreakpoints breakpoints, bool locked) : base(settingsSource, locked, breakpoints.Enabled)
    {
      _transitionAngle  = breakpoints.TransitionAngle;
      _cornerAngle      = breakpoints.CornerAngle;
      _absoluteCorner   = breakpoints.AbsoluteCorner;

      Transitions   = new TransitionsSettings( settingsSource, breakpoints.Transitions, locked);
      SoftCorners   = new SoftCornersSettings( settingsSource, breakpoints.SoftCorners, locked);
      HardCorners   = new HardCornersSettings( settingsSource, breakpoints.HardCorners, locked);
    }

    private double _transitionAngle;
    public double TransitionAngle
    {
      get { return _transitionAngle;}
      set
      {
        // Comparing against double.Epsilon treats any nonzero difference as a change, so only an
        // exactly equal value is skipped; a locked instance drops the assignment silently.
        if( !Locked && Math.Abs(value - _transitionAngle) > double.Epsilon)
        {
          _transitionAngle = value;
          RaisePropertyChanged(()=>TransitionAngle);
        }
      }
    }

    private double _cornerAngle;
    public double CornerAngle
    {
      get { return _cornerAngle;}
      set
      {
        if( !Locked && Math.Abs(value - _cornerAngle) > double.Epsilon)
        {
          _cornerAngle = value;
          RaisePropertyChanged(()=>CornerAngle);
        }
      }
    }

    private double _absoluteCorner;
    public double AbsoluteCorner
    {
      get { return _absoluteCorner; }
      set
      {
        if( !Locked && Math.Abs(value - _absoluteCorner) > double.Epsilon)
        {
          _absoluteCorner = value;
          RaisePropertyChanged(()=>AbsoluteCorner);
        }
      }
    }

    public TransitionsSettings Transitions { get; set; }
    public SoftCornersSettings SoftCorners  { get; set; }
    public HardCornersSettings HardCorners  { get; set; }

    /// <summary>
    /// Reads Transitions, SoftCorners and HardCorners, so these settable properties must not be
    /// null when it is called.
    /// </summary>
    public AutomaticReplacementBreakpoints GetImmutable()
    {
      return new AutomaticReplacementBreakpoints(
        Enabled, _transitionAngle, _cornerAngle, _absoluteCorner,
        Transitions.GetImmutable(), SoftCorners.GetImmutable(), HardCorners.GetImmutable());
    }

    public BreakpointsSettings Clone()
    {
      var i = GetImmutable();
      return new BreakpointsSettings(SettingsSource, i, Locked);
    }
  }
}
