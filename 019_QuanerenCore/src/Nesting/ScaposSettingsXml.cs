using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Nesting
{
  /// <summary>
  /// Same layout as ForgeSettingsXml: schema names, plus writers and readers keyed by schema
  /// version.
  /// </summary>
  public static class ScaposSettingsXml
  {
    public static class Constants
    {
      /// <summary>
      /// The current version of ScaposSettings XML handled by AtomicBuilder and AtomicReader.
      /// This is not compile time constants, the values will sometimes differ between versions.
      /// </summary>
      public static readonly int CurrentVersion = 1; 

      /// <summary>
      /// The root XML element name for ScaposSettings XML, which is either singular or plural.
      /// Common values: <c>ScaposSettings</c>, <c>ScaposSettingsCollection</c>.
      /// </summary>
      public static readonly XName Root = XName.Get("ScaposSettings");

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
        /// These names must match the serialized property names; a rename needs a new schema
        /// version for existing files to keep loading.
        /// </summary>
        public static readonly System.Xml.Linq.XName EnablePlacementGroups = System.Xml.Linq.XName.Get("EnablePlacementGroups");
        public static readonly System.Xml.Linq.XName MarkerCombinationMode = System.Xml.Linq.XName.Get("MarkerCombinationMode");
        public static readonly System.Xml.Linq.XName ShowScaposVerticalStripeConfirmation = System.Xml.Linq.XName.Get("ShowScaposVerticalStripeConfirmation");
      }
    }

    /// <summary>
    /// Methods to build XML elements based on version from ScaposSettings.
    /// </summary>
    public static class ElementBuilder
    {
      /// <summary>
      /// ElementBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicElementBuilderDictionary<ScaposSettings> Builders = new AtomicElementBuilderDictionary<ScaposSettings>(GetBuilders());

      /// <summary>
      /// Define custom ElementBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ScaposSettings>> GetBuilders()
      {
        // A new schema version needs an entry both here and in the ObjectBuilder table.
        var result = new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ScaposSettings>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Builds an XML element representing the given data and version. This should only be called by the root builder, since this method cannot be controlled by specific schema versions.
      /// </summary>
      /// <param name="name">The name of the XML element to be built.</param>
      /// <param name="data">The data to build the XML element with.</param>
      /// <param name="version">The desired version of the XML element to be built, will use the last version if not found.</param>
      public static XElement BuildElement(System.Xml.Linq.XName name, ScaposSettings data, int version)
      {
        // If the requested version is not registered, the last registered one is used instead, and
        // that version is what gets recorded in the attribute.
        var buildVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
        var versionAtt = new XAttribute(Constants.Version, buildVersion);
        var builder = Builders[buildVersion];
        // The Version attribute is emitted ahead of the property elements.
        return new XElement(name, versionAtt, builder.Invoke(data));
      }

      /// <summary>
      /// Version 0001 XML element builder for ScaposSettings.
      /// </summary>
      static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Build0001(ScaposSettings data)
      {
        // This version number must match the key in GetBuilders.
        foreach (var element in AtomicBuilder.BuildPropertyElements<ScaposSettings>(data, 1))
        {
          yield return element;
        }
      }
    }

    /// <summary>
    /// Methods to build ScaposSettings from XML data of various schema versions.
    /// </summary>
    public static class ObjectBuilder
    {
      /// <summary>
      /// ObjectBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicObjectBuilderDictionary<ScaposSettings> Builders = new AtomicObjectBuilderDictionary<ScaposSettings>(GetBuilders());

      /// <summary>
      /// Define custom ObjectBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<ScaposSettings>> GetBuilders()
      {
        // Keys must mirror the ElementBuilder table so written versions can be read.
        var result = new System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<ScaposSettings>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Builds an object representing the data in the incoming XML element using the specified version reader.
      /// Exceptions and errors are handled by callback delegates specified at construction.
      /// </summary>
      /// <param name="element">The XML element containing data to build the object with.</param>
      /// <param name="version">The version of the XML element to be read and translated.</param>
      /// <param name="errorRecord">An optional handling structure for reporting errors.</param>
      public static ScaposSettings BuildObject(System.Xml.Linq.XElement element, int version, AtomicErrorRecord errorRecord)
      {
        // Unlike the sibling readers, this signature has no default-value function; failures are
        // reported only through errorRecord.
        return AtomicReader.BuildObject<ScaposSettings>(Builders, element, version, errorRecord);
      }

      /// <summary>
      /// Version 0001 XML object builder for ScaposSettings.
      /// </summary>
      static ScaposSettings Build0001(System.Xml.Linq.XElement element, AtomicErrorRecord errorRecord)
      {
        // Reads with schema 1 rules and must match its registration key.
        return AtomicReader.BuildObject<ScaposSettings>(element, 1, errorRecord);
      }
    }
  }
}
