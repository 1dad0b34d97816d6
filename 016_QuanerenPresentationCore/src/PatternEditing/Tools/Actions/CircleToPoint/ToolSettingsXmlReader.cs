/*
 * Reads a ToolSettings object back from XML, mirroring ToolSettingsXmlBuilder. A version-keyed
 * table holds one read method per format version, and AtomicReader picks the entry for the
 * requested version. Version 1 is the only entry; it reads the object's properties at version 1
 * and passes the supplied AtomicErrorRecord through.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
  //********************************************************
  public static class ToolSettingsXmlReader
  {
    private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

    //********************************************************
    private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
    {
      // The keys here match those in ToolSettingsXmlBuilder, so each version that can be written
      // also has a reader.
      return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
      {
        { 1, Build0001 }
      };
    }
    //********************************************************
    public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
    {
      return AtomicReader.BuildObject(Builders, element, version, errorRecord);
    }
    //********************************************************
    private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
    {
      return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
    }
  }
}
