/*
 * Defines one named replacement configuration that bundles notch, smoothing, filter, breakpoint
 * and simple settings, and a comparer that treats configurations as equal by name and lock flag. A
 * configuration is read-only after construction. Clone builds a new one from the Clone of each
 * part, and NoMethodsSelected reports whether every part is disabled. If stored data has no Simple
 * part, deserialization fills in a disabled one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Properties;

namespace Quaneren.Core.PatternOptimizationEngine
{
  /// <summary>
  /// Identity uses Name and Locked only and ignores the settings parts, so a locked and an unlocked
  /// configuration both named Default count as different.
  /// </summary>
  public class AutomaticReplaceConfigComparer : IEqualityComparer<AutomaticReplacementConfiguration>
  {
    public bool Equals(AutomaticReplacementConfiguration x, AutomaticReplacementConfiguration y)
    {
      // Returns false whenever either argument is null, including when both are.
      return x != null && y != null && x.Name == y.Name && x.Locked == y.Locked;
    }

    public int GetHashCode(AutomaticReplacementConfiguration config)
    {
      if (config == null)
      {
        return 0;
      }

      // The hash combines the name hash (0 for a null name) with the lock flag by XOR, matching
      // the two fields Equals compares.
      return (config.Name?.GetHashCode() ?? 0) ^ config.Locked.GetHashCode();
    }
  }

  [DataContract(Name = "Configuration", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  [Obfuscation(Exclude = true)]
  [DebuggerDisplay("{Name,nq}")]
  public class AutomaticReplacementConfiguration
  {
    /// <summary>
    /// DisplayName checks for this name to pick the localized label, and CurrentConfigName falls
    /// back to it.
    /// </summary>
    public const string DefaultConfigurationName = "Default";

    /// <summary>
    /// The DataMember names and Order values fix the stored element names and their sequence, so
    /// renaming them stops existing data from mapping onto these fields.
    /// </summary>
    [DataMember(Name = "Name", Order = 0)]
    private string _name;
    [DataMember(Name = "Locked", Order = 1)]
    private bool _locked;

    [DataMember(Name = "NotchConfig", Order = 2)]
    private AutomaticReplacementNotches _notches;
    [DataMember(Name = "SmoothingConfig", Order = 3)]
    private AutomaticReplacementSmoothing _smoothing;
    [DataMember(Name = "FilterConfig", Order = 4)]
    private AutomaticReplacementFilters _filters;
    [DataMember(Name = "BreakpointConfig", Order = 5)]
    private AutomaticReplacementBreakpoints _breakpoints;
    [DataMember(Name = "SimpleConfig", Order = 6)]
    private AutomaticReplacementSimple _simple;

    public string Name { get => _name; }
    /// <summary>
    /// Really just for displaying the default configuration when handled.
    /// Because i18n only supports strings.
    /// </summary>
    public string DisplayName
    {
      get
      {
        // Only a locked configuration named exactly Default gets the localized name. An unlocked
        // configuration with that name shows its raw name.
        if (_locked && _name == DefaultConfigurationName)
        {
          return Resources.AutoReplacementDefaultName;
        }

        return _name;
      }
    }
    public bool Locked { get => _locked; }

    public AutomaticReplacementNotches Notches { get => _notches; }
    public AutomaticReplacementSmoothing Smoothing { get => _smoothing; }
    public AutomaticReplacementFilters Filters { get => _filters; }
    public AutomaticReplacementBreakpoints Breakpoints { get => _breakpoints; }
    public AutomaticReplacementSimple Simple { get => _simple; }

    private AutomaticReplacementConfiguration() { }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext ctx)
    {
      // Stored data without a SimpleConfig element leaves _simple null. This gives it a disabled
      // Simple part with fixed default values, so Clone and NoMethodsSelected, which both
      // dereference it, can run.
      if (_simple == null)
      {
        _simple = new AutomaticReplacementSimple(false, 0.05, 0.52359877559829882);
      }
    }

    public AutomaticReplacementConfiguration(string name, bool locked,
      AutomaticReplacementNotches notches, 
      AutomaticReplacementSmoothing smoothing, AutomaticReplacementFilters filters, 
      AutomaticReplacementBreakpoints breakpoints,
      AutomaticReplacementSimple simple)
    {
      _name = name;
      _locked = locked;
      _notches = notches;
      _smoothing = smoothing;
      _filters = filters;
      _breakpoints = breakpoints;
      _simple = simple;
    }

    /// <summary>
    /// Each part is cloned through its own Clone method, and the name and lock flag carry over, so
    /// the copy still compares equal under AutomaticReplaceConfigComparer.
    /// </summary>
    public AutomaticReplacementConfiguration Clone()
    {
      var noelClone = _notches.Clone();
      var smoothClone = _smoothing.Clone();
      var filterClone = Filters.Clone();
      var breakpointClone = _breakpoints.Clone();
      var simpleClone = _simple.Clone();

      return new AutomaticReplacementConfiguration(_name, _locked, 
        noelClone, smoothClone, filterClone, breakpointClone, simpleClone);
    }

    /// <summary>
    /// True only when all five parts report Enabled as false. Each part must be non-null for this
    /// to run.
    /// </summary>
    public bool NoMethodsSelected()
    {
      return !_notches.Enabled
        && !_smoothing.Enabled
        && !_filters.Enabled
        && !_breakpoints.Enabled
        && !_simple.Enabled;
    }
  }
}
