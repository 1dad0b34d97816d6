using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
  /// <summary>
  /// Versioned XML mapping for MaterialLibraryInformation, with list helpers for writing and
  /// reading many entries under one container.
  /// </summary>
  public static class MaterialLibraryInformationXml
  {
    /// <summary>
    /// Root is "Information", which differs from the type name, so it must stay fixed for existing
    /// library files to load.
    /// </summary>
    public static class Constants
    {
      /// <summary>
      /// The root XML element name for MaterialLibraryInformation XML, which is either singular or plural.
      /// Common values: <c>MaterialLibraryInformation</c>, <c>MaterialLibraryInformationCollection</c>.
      /// </summary>
      public static readonly XName Root = XName.Get("Information");

      /// <summary>
      /// The name of the attribute that identifies the XML version in elements built by this builder. 
      /// </summary>
      public static readonly XName Version = XName.Get("Version");

      /// <summary>
      /// Container for the Version 0001 XML schema.
      /// </summary>
      public static class V0001
      {
        /// <summary>
        /// These names must match the serialized property names for version 1.
        /// </summary>
        public static readonly System.Xml.Linq.XName GroupCount = System.Xml.Linq.XName.Get("GroupCount");
        public static readonly System.Xml.Linq.XName MaterialCount = System.Xml.Linq.XName.Get("MaterialCount");
        public static readonly System.Xml.Linq.XName TextureCount = System.Xml.Linq.XName.Get("TextureCount");
        public static readonly System.Xml.Linq.XName ThumbnailCount = System.Xml.Linq.XName.Get("ThumbnailCount");
        public static readonly System.Xml.Linq.XName IsRemovalAllowed = System.Xml.Linq.XName.Get("IsRemovalAllowed");
      }
    }

    /// <summary>
    /// Methods to build XML elements based on version from MaterialLibraryInformation.
    /// </summary>
    public static class ElementBuilder
    {
      /// <summary>
      /// ElementBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicElementBuilderDictionary<MaterialLibraryInformation> Builders = new AtomicElementBuilderDictionary<MaterialLibraryInformation>(GetBuilders());

      /// <summary>
      /// Define custom ElementBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<MaterialLibraryInformation>> GetBuilders()
      {
        // Any version added here also needs a reader in the ObjectBuilder table.
        var result = new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<MaterialLibraryInformation>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Builds an XML element representing the given data and version. This should only be called by the root builder, since this method cannot be controlled by specific schema versions.
      /// </summary>
      /// <param name="name">The name of the XML element to be built.</param>
      /// <param name="data">The data to build the XML element with.</param>
      /// <param name="version">The desired version of the XML element to be built, will use the last version if not found.</param>
      public static XElement BuildElement(System.Xml.Linq.XName name, MaterialLibraryInformation data, int version)
      {
        // Unregistered versions fall back to the last registered version.
        var buildVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
        // Uses the literal "Version", which must stay equal to Constants.Version or readers will
        // not find the attribute.
        var versionAtt = new XAttribute("Version", buildVersion);
        var builder = Builders[buildVersion];
        return new XElement(name, versionAtt, builder.Invoke(data));
      }

      /// <summary>
      /// Builds an XML element from a list of entities by building elements for each. Children are named after their type.
      /// </summary>
      public static XElement BuildFromList(System.Xml.Linq.XName name, System.Collections.Generic.List<MaterialLibraryInformation> data, int version)
      {
        // Each child is named after its runtime type, so a derived type produces a differently
        // named child. An empty list produces an empty container, and a null list throws.
        return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
      }

      /// <summary>
      /// Version 0001 XML element builder for MaterialLibraryInformation.
      /// </summary>
      static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Build0001(MaterialLibraryInformation data)
      {
        // The version number must match the key in GetBuilders.
        foreach (var element in AtomicBuilder.BuildPropertyElements<MaterialLibraryInformation>(data, 1))
        {
          yield return element;
        }
      }
    }

    /// <summary>
    /// Methods to build MaterialLibraryInformation from XML data of various schema versions.
    /// </summary>
    public static class ObjectBuilder
    {
      /// <summary>
      /// ObjectBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicObjectBuilderDictionary<MaterialLibraryInformation> Builders = new AtomicObjectBuilderDictionary<MaterialLibraryInformation>(GetBuilders());

      /// <summary>
      /// Define custom ObjectBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<MaterialLibraryInformation>> GetBuilders()
      {
        // Keys must mirror the ElementBuilder table.
        var result = new System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<MaterialLibraryInformation>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Attempts to build an object representing the data in the incoming XML element using the specified version reader.
      /// Exceptions and errors are handled by callback delegates specified at construction.
      /// </summary>
      /// <param name="element">The XML element containing data to build the object with.</param>
      /// <param name="version">The version of the XML element to be read and translated.</param>
      /// <param name="defaultValueFunction">An optional function to invoke to generate a default value with if the object cannot be built.</param>
      /// <param name="errorRecord">An optional handling structure for reporting errors.</param>
      public static MaterialLibraryInformation BuildObject(System.Xml.Linq.XElement element, int version, Func<MaterialLibraryInformation> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // defaultValueFunction is not forwarded; errors are left to AtomicReader and errorRecord.
        return AtomicReader.BuildObject<MaterialLibraryInformation>(Builders, element, version, errorRecord);
      }

      /// <summary>
      /// Version 0001 XML object builder for MaterialLibraryInformation.
      /// </summary>
      static MaterialLibraryInformation Build0001(System.Xml.Linq.XElement element, AtomicErrorRecord errorRecord)
      {
        // Reads with schema 1 rules, matching the registration key.
        return AtomicReader.BuildObject<MaterialLibraryInformation>(element, 1, errorRecord);
      }

      /// <summary>
      /// Builds a List of objects representing the data in the incoming XML element using the specified version reader.
      /// Exceptions and errors are handled by callback delegates specified at construction.
      /// </summary>
      /// <param name="element">The XML container containing element data to build the objects with.</param>
      /// <param name="version">The version of the XML elements to be read and translated.</param>
      /// <param name="defaultValueFunction">An optional function to invoke to generate a default value with if no objects can be built.</param>
      /// <param name="errorRecord">An optional handling structure for reporting errors.</param>
      public static System.Collections.Generic.List<MaterialLibraryInformation> BuildList(System.Xml.Linq.XElement element, int version, Func<List<MaterialLibraryInformation>> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // Every child element is read regardless of its name, each with the same version, so
        // foreign children are parsed too. An empty container gives an empty list, and the
        // default-value function is not used.
        return new System.Collections.Generic.List<MaterialLibraryInformation>(element.Elements().Select((XElement e) => BuildObject(e, version, null, errorRecord)));
      }
    }
  }
}
