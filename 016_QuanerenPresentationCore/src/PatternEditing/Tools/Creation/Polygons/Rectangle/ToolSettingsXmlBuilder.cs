/*
 * Turns a rectangle tool settings object into an XML element by passing a version number to a
 * table of builders keyed by version. Only version 1 is registered, and it writes the object's
 * properties as child elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
  public static class ToolSettingsXmlBuilder
  {
    #region Static Fields

    /// <summary>
    /// Built once from GetBuilders when the class is first used. Every BuildElement call looks up
    /// its builder here by the requested version.
    /// </summary>
    private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

    #endregion

    #region Public Methods

    public static XElement BuildElement(XName name, ToolSettings data, int version)
    {
      return AtomicBuilder.BuildElement(Builders, name, data, version);
    }

    #endregion

    #region Private Methods

    private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
    {
      return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
      {
        { 1, Build0001 }
      };
    }

    /// <summary>
    /// Writes version 1 by passing the format number 1 to AtomicBuilder.BuildPropertyElements,
    /// which makes the property elements.
    /// </summary>
    private static IEnumerable<XElement> Build0001(ToolSettings data)
    {
      return AtomicBuilder.BuildPropertyElements(data, 1);
    }

    #endregion
  }
}
