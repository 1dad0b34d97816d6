/*
 * Turns a distance-independent angle-guide ToolSettings object into XML, choosing the writer by
 * format version. The Builders table maps each supported version number to a method that produces
 * that version's child elements, and BuildElement hands the table, element name, data and
 * requested version to AtomicBuilder.BuildElement.
 */
using Quaneren.Core.Serialization;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  public static class ToolSettingsXmlBuilder
  {
    #region Static Fields
    
    /// <summary>
    /// Filled once, from GetBuilders, when the class is first used; every BuildElement call shares
    /// this table.
    /// </summary>
    private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders 
      = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

    #endregion
    
    #region Private Methods

    [NotNull]
    private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
    {
      // Version 1 is the only registered entry, so Build0001 is the only writer the table holds.
      return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
      {
        {
          1, Build0001
        }
      };
    }

    #endregion

    #region Public Methods

    [NotNull]
    [ItemNotNull]
    public static XElement BuildElement([NotNull] XName name, [NotNull] ToolSettings data, int version)
    {
      return AtomicBuilder.BuildElement(Builders, name, data, version);
    }

    [NotNull]
    [ItemNotNull]
    private static IEnumerable<XElement> Build0001([NotNull] ToolSettings data)
    {
      // Writes the settings' properties using the version 1 element layout, with null passed as
      // the last argument.
      return
        AtomicBuilder.BuildPropertyElements(data,
          1,
          null);
    }

    #endregion
  }
}
