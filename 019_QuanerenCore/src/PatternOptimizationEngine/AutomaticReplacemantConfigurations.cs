/*
 * Holds a set of named replacement configurations and the name of the one currently selected. It
 * is a data contract, so the element names in the attributes decide how stored data maps onto it,
 * not the field names.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.PatternOptimizationEngine
{
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "AutomaticReplacemantConfigurations", Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.Presentation.Core.AutomaticCleanup.Models")]
  public class AutomaticReplacemantConfigurations
  {
    [DataMember(Name = "ReplacemantConfigurations")]
    private IEnumerable<AutomaticReplacementConfiguration> _configurations;
    [DataMember(Name = "CurrentConfiguration")]
    private string _curConfigName;
    
    /// <summary>
    /// When no name was set or stored, the getter falls back to DefaultConfigurationName. An empty
    /// string is not null, so it is returned as is.
    /// </summary>
    public string CurrentConfigName { get => _curConfigName ?? AutomaticReplacementConfiguration.DefaultConfigurationName; set => _curConfigName = value; }

    public IEnumerable<AutomaticReplacementConfiguration> Configurations { get => _configurations; }

    public AutomaticReplacemantConfigurations(string configName,
      IEnumerable<AutomaticReplacementConfiguration> configurations)
    {
      _curConfigName = configName;
      _configurations = configurations;
    }
  }
}
