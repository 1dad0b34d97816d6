/*
 * Root of one automatic-cleanup configuration. From an AutomaticReplacementConfiguration it builds
 * editable settings for notches, smoothing, filters, breakpoints and the simple optimize step, all
 * sharing one settings source and lock flag. AllSettings lets callers walk those five groups
 * uniformly as AutomaticCleanupSettingsBase. GetImmutable collects a snapshot from each group plus
 * the name and lock flag, and both clone methods rebuild a whole new tree from that snapshot.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints;
using Quaneren.Presentation.Core.AutomaticCleanup.Filters;
using Quaneren.Presentation.Core.AutomaticCleanup.Notches;
using Quaneren.Presentation.Core.AutomaticCleanup.Smoothing;
using Quaneren.Presentation.Core.AutomaticCleanup.SimpleOptimize;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
  [Obfuscation(Exclude = true)]
  public class ConfigurationSettings : AutomaticCleanupSettingsBase
  {
    /// <summary>
    /// Name is taken from DisplayName and is a plain auto-property, so it stays editable even when
    /// locked.
    /// </summary>
    public ConfigurationSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementConfiguration config,
                                 bool locked) : base(settingsSource, locked, true)
    {
      this.Name          = config.DisplayName;
      this.Notches       = new NotchesSettings(settingsSource, config.Notches,     locked);
      this.Smoothing     = new SmoothingSettings(settingsSource, config.Smoothing, locked);
      this.Filters       = new FiltersSettings(settingsSource, config.Filters,     locked);
      this.Breakpoints   = new BreakpointsSettings(settingsSource, config.Breakpoints, locked);
      this.SimpleSettings = new SimpleOptimizeSettings(settingsSource, config.Simple, locked);
    }

    public string Name { get; set; }
    public NotchesSettings Notches { get; set; }
    public SmoothingSettings Smoothing { get; set; }
    public BreakpointsSettings CornerBreaks { get; set; }
    public FiltersSettings Filters { get; set; }
    public BreakpointsSettings Breakpoints { get; set; }
    public SimpleOptimizeSettings SimpleSettings { get; set; }

    /// <summary>
    /// Yields the five groups in a fixed order, reading the properties at enumeration time, so a
    /// replaced group shows up on the next pass.
    /// </summary>
    public IEnumerable<AutomaticCleanupSettingsBase> AllSettings
    {
      get
      {
        yield return this.Notches;
        yield return this.Smoothing;
        yield return this.Filters;
        yield return this.Breakpoints;
        yield return this.SimpleSettings;
      }
    }

    public AutomaticReplacementConfiguration GetImmutable()
    {
      return new AutomaticReplacementConfiguration(this.Name, this.Locked, this.Notches.GetImmutable(),
                                                   this.Smoothing.GetImmutable(), this.Filters.GetImmutable(),
                                                   this.Breakpoints.GetImmutable(), this.SimpleSettings.GetImmutable());
    }

    public ConfigurationSettings Clone()
    {
      var immutable = this.GetImmutable();
      return new ConfigurationSettings(this.SettingsSource, immutable, this.Locked);
    }

    /// <summary>
    /// Same snapshot as Clone, but passing false makes the new tree and every child group editable
    /// even when this instance is locked.
    /// </summary>
    public ConfigurationSettings CloneUnlocked()
    {
      var immutable = this.GetImmutable();
      return new ConfigurationSettings(this.SettingsSource, immutable, false);
    }
  }
}
