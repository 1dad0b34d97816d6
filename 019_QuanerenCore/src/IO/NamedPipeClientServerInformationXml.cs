using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.IO
{
  /// <summary>
  /// Versioned XML mapping for the pipe client/server information exchanged between applications.
  /// </summary>
  public static class NamedPipeClientServerInformationXml
  {
    /// <summary>
    /// Both ends read and write these names, so they must agree on the same schema version.
    /// </summary>
    public static class Constants
    {
      /// <summary>
      /// The root XML element name for NamedPipeClientServerInformation XML, which is either singular or plural.
      /// Common values: <c>NamedPipeClientServerInformation</c>, <c>NamedPipeClientServerInformationCollection</c>.
      /// </summary>
      public static readonly System.Xml.Linq.XName Root = System.Xml.Linq.XName.Get("NamedPipeClientServerInformation");

      /// <summary>
      /// The name of the attribute that identifies the XML version in elements built by this builder. 
      /// </summary>
      public static readonly System.Xml.Linq.XName Version = System.Xml.Linq.XName.Get("Version");

      /// <summary>
      /// Container for the Version 0001 XML schema.
      /// </summary>
      public static class V0001
      {
        /// <summary>
        /// Renaming any of these breaks reading with peers or files that use the current names.
        /// </summary>
        public static readonly System.Xml.Linq.XName ComputerName = System.Xml.Linq.XName.Get("ComputerName");
        public static readonly System.Xml.Linq.XName ApplicationId = System.Xml.Linq.XName.Get("ApplicationId");
        public static readonly System.Xml.Linq.XName ApplicationName = System.Xml.Linq.XName.Get("ApplicationName");
        public static readonly System.Xml.Linq.XName ApplicationPipeName = System.Xml.Linq.XName.Get("ApplicationPipeName");
      }
    }

    /// <summary>
    /// Methods to build XML elements based on version from NamedPipeClientServerInformation.
    /// </summary>
    public static class ElementBuilder
    {
      /// <summary>
      /// ElementBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicElementBuilderDictionary<NamedPipeClientServerInformation> Builders = new AtomicElementBuilderDictionary<NamedPipeClientServerInformation>(GetBuilders());

      /// <summary>
      /// Define custom ElementBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<NamedPipeClientServerInformation>> GetBuilders()
      {
        // A new version needs matching entries here and in the ObjectBuilder table.
        var result = new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<NamedPipeClientServerInformation>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Builds an XML element representing the given data and version. This should only be called by the root builder, since this method cannot be controlled by specific schema versions.
      /// </summary>
      /// <param name="name">The name of the XML element to be built.</param>
      /// <param name="data">The data to build the XML element with.</param>
      /// <param name="version">The desired version of the XML element to be built, will use the last version if not found.</param>
      public static XElement BuildElement(System.Xml.Linq.XName name, NamedPipeClientServerInformation data, int version)
      {
        // Unknown versions fall back to the last registered version.
        var buildVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
        // This literal must stay equal to Constants.Version.
        var versionAtt = new XAttribute("Version", buildVersion);
        var builder = Builders[buildVersion];
        // The Version attribute precedes the property elements.
        return new XElement(name, versionAtt, builder.Invoke(data));
      }

      /// <summary>
      /// Version 0001 XML element builder for NamedPipeClientServerInformation.
      /// </summary>
      static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Build0001(NamedPipeClientServerInformation data)
      {
        // The version number must match the GetBuilders key.
        foreach (var element in AtomicBuilder.BuildPropertyElements<NamedPipeClientServerInformation>(data, 1))
        {
          yield return element;
        }
      }
    }

    /// <summary>
    /// Methods to build NamedPipeClientServerInformation from XML data of various schema versions.
    /// </summary>
    public static class ObjectBuilder
    {
      /// <summary>
      /// ObjectBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicObjectBuilderDictionary<NamedPipeClientServerInformation> Builders = new AtomicObjectBuilderDictionary<NamedPipeClientServerInformation>(GetBuilders());

      /// <summary>
      /// Define custom ObjectBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<NamedPipeClientServerInformation>> GetBuilders()
      {
        // Keys must mirror the ElementBuilder table.
        var result = new System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<NamedPipeClientServerInformation>>();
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
      public static NamedPipeClientServerInformation BuildObject(System.Xml.Linq.XElement element, int version, Func<NamedPipeClientServerInformation> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // defaultValueFunction is not forwarded; failures go through errorRecord.
        return AtomicReader.BuildObject<NamedPipeClientServerInformation>(Builders, element, version, errorRecord);
      }

      /// <summary>
      /// Version 0001 XML object builder for NamedPipeClientServerInformation.
      /// </summary>
      static NamedPipeClientServerInformation Build0001(System.Xml.Linq.XElement element, AtomicErrorRecord errorRecord)
      {
        // Reads with schema 1 rules, matching the registration key.
        return AtomicReader.BuildObject<NamedPipeClientServerInformation>(element, 1, errorRecord);
      }
    }
  }
}
