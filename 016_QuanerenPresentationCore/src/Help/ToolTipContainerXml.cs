/*
 * Writes ToolTipContainer objects to XML and reads them back through versioned builder tables from
 * the Quaneren serialization library. ElementBuilder maps version 1 to a method that writes the
 * object's properties as child elements, and it stamps the chosen version on the element as an
 * attribute. ObjectBuilder maps version 1 to a reader that rebuilds the object from an element.
 * The list helpers apply the single-object methods to each item or each child element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Help
{
  public static class ToolTipContainerXml
  {
    #region Constants

    /// <summary>
    /// Contains the constants for the <see cref="ToolTipContainer"/>
    /// </summary>
    public static class Constants
    {
      /// <summary>
      /// Version names the attribute that BuildElement adds to each element it writes.
      /// </summary>
      public static readonly XName Root = XName.Get("Root");
      public static readonly XName Version = XName.Get("Version");

      #region V0001

      /// <summary>
      /// Contains the constants for V0001 of the <see cref="ToolTipContainer"/>
      /// </summary>
      public static class V0001
      {
        public static readonly XName Tips = XName.Get("Tips");
        public static readonly XName IsPrefixingQuanerenToGeneratedCs = XName.Get("IsPrefixingQuanerenToGeneratedCs");
      }

      #endregion
    }

    #endregion

    #region Element Builder

    /// <summary>
    /// Handles the <see cref="ToolTipContainer"/> XML 
    /// </summary>
    public static class ElementBuilder
    {
      /// <summary>
      /// Built once from GetBuilders when the class is first used, with version 1 as the only
      /// entry.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<ToolTipContainer> Builders = new AtomicElementBuilderDictionary<ToolTipContainer>(GetBuilders());

      private static Dictionary<int, AtomicElementBuilderMethod<ToolTipContainer>> GetBuilders()
      {
        var builders = new Dictionary<int, AtomicElementBuilderMethod<ToolTipContainer>>
          {
            {1, Build0001}
          };
        return builders;
      }

      /// <summary>
      /// Falls back to the last registered version when the requested one is missing. With only
      /// version 1 registered, a request for version 5 writes Version="1" and runs Build0001. The
      /// result holds the version attribute followed by the builder's child elements.
      /// </summary>
      public static XElement BuildElement(XName name, ToolTipContainer data, int version)
      {
        var v = Builders.ContainsKey(version) ? version : Builders.Last().Key;
        var attr = new XAttribute(ToolTipContainerXml.Constants.Version, v);
        var builder = Builders[v];
        return new XElement(name, new object[] { attr, builder(data) });
      }

      public static XElement BuildFromList(XName name, List<ToolTipContainer> data, int version)
      {
        // Each item becomes a child element named after its runtime type name, so a derived type
        // yields a different element name.
        return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
      }

      private static IEnumerable<XElement> Build0001(ToolTipContainer data)
      {
        return AtomicBuilder.BuildPropertyElements(data, 1);
      }
    }

    #endregion

    #region Object Builder

    /// <summary>
    /// Builds a <see cref="ToolTipContainer"/> object from XML
    /// </summary>
    public static class ObjectBuilder
    {
      private static readonly AtomicObjectBuilderDictionary<ToolTipContainer > Builders = new AtomicObjectBuilderDictionary<ToolTipContainer >(GetBuilders());

      private static Dictionary<int, AtomicObjectBuilderMethod<ToolTipContainer >> GetBuilders()
      {
        var builders = new Dictionary<int, AtomicObjectBuilderMethod<ToolTipContainer >>
          {
            {1, Build0001}
          };
        return builders;
      }

      public static ToolTipContainer BuildObject(XElement element, int version, Func<ToolTipContainer> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // Hands the version-1 table, the element, the requested version and the error record to
        // AtomicReader.BuildObject.
        return AtomicReader.BuildObject(Builders, element, version, errorRecord);
      }

      public static List<ToolTipContainer> BuildList(XElement element, int version, Func<List<ToolTipContainer>> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // Reads every child element of the list element as one container, using the same version
        // and error record for each, in document order.
        return new List<ToolTipContainer>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
      }

      private static ToolTipContainer Build0001(XElement element, AtomicErrorRecord errorRecord)
      {
        return AtomicReader.BuildObject<ToolTipContainer>(element, 1, errorRecord);
      }
    }

    #endregion
  }
}
