/*
 * Writes a ToolSettings object to XML through a version-keyed table of build methods that
 * AtomicBuilder dispatches on. Only version 1 is registered, and its method emits the object's
 * property elements at version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
  //****************************************************************
  public static class ToolSettingsXmlBuilder
  {
    private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

    //******************************************************************
    private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
    {
      // Supporting another format version means adding a build method and its key here.
      return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
      {
        { 1, Build0001 }
      };
    }
    //******************************************************************
    public static XElement BuildElement(XName name, ToolSettings data, int version)
    {
      // The caller chooses the version, and AtomicBuilder selects the matching method from
      // Builders.
      return AtomicBuilder.BuildElement(Builders, name, data, version);
    }
    //****************************************************************
    private static IEnumerable<XElement> Build0001(ToolSettings data)
    {
      return AtomicBuilder.BuildPropertyElements(data, 1);
    }
  }
}
