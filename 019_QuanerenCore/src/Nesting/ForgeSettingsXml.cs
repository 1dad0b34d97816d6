using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Nesting
{
  /// <summary>
  /// Groups the schema names, the element builders and the object builders for ForgeSettings, keyed
  /// by an integer schema version so older XML can still be read when the format changes.
  /// </summary>
  public static class ForgeSettingsXml
  {
    /// <summary>
    /// Root is "NestFab2Settings", not a name derived from the type, so files written under that
    /// root stay readable; changing it would orphan existing settings files.
    /// </summary>
    public static class Constants
    {
      /// <summary>
      /// The current version of ForgeSettings XML handled by AtomicBuilder and AtomicReader.
      /// This is not compile time constants, the values will sometimes differ between versions.
      /// </summary>
      public static readonly int CurrentVersion = 1; 

      /// <summary>
      /// The root XML element name for ForgeSettings XML, which is either singular or plural.
      /// Common values: <c>ForgeSettings</c>, <c>ForgeSettingsCollection</c>.
      /// </summary>
      public static readonly XName Root = XName.Get("NestFab2Settings");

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
        /// Each XName here must match the element name written for the property of the same name;
        /// renaming one without bumping the version breaks reading of existing files.
        /// </summary>
        public static readonly System.Xml.Linq.XName EnablePlacementGroups = System.Xml.Linq.XName.Get("EnablePlacementGroups");
        public static readonly System.Xml.Linq.XName EnablePlacementGroupsUpdate = System.Xml.Linq.XName.Get("EnablePlacementGroupsUpdate");
        public static readonly System.Xml.Linq.XName EnableGroupMixing = System.Xml.Linq.XName.Get("EnableGroupMixing");
        public static readonly System.Xml.Linq.XName EnableGroupMixingUpdate = System.Xml.Linq.XName.Get("EnableGroupMixingUpdate");
        public static readonly System.Xml.Linq.XName GroupMixCount = System.Xml.Linq.XName.Get("GroupMixCount");
        public static readonly System.Xml.Linq.XName AllowVerticalFlip = System.Xml.Linq.XName.Get("AllowVerticalFlip");
        public static readonly System.Xml.Linq.XName AllowVerticalFlipUpdate = System.Xml.Linq.XName.Get("AllowVerticalFlipUpdate");
        public static readonly System.Xml.Linq.XName EnableMultiPlyNesting = System.Xml.Linq.XName.Get("EnableMultiPlyNesting");
        public static readonly System.Xml.Linq.XName EnableMultiPlyNestingUpdate = System.Xml.Linq.XName.Get("EnableMultiPlyNestingUpdate");
        public static readonly System.Xml.Linq.XName MultiPlyNestingType = System.Xml.Linq.XName.Get("MultiPlyNestingType");
        public static readonly System.Xml.Linq.XName MultiPlyNestingTypeUpdate = System.Xml.Linq.XName.Get("MultiPlyNestingTypeUpdate");
        public static readonly System.Xml.Linq.XName MaximumPlies = System.Xml.Linq.XName.Get("MaximumPlies");
        public static readonly System.Xml.Linq.XName MultiPlyNestWidth = System.Xml.Linq.XName.Get("MultiPlyNestWidth");
        public static readonly System.Xml.Linq.XName MultiPlyNestHeight = System.Xml.Linq.XName.Get("MultiPlyNestHeight");
        public static readonly System.Xml.Linq.XName MultiPlyNestSizeUpdate = System.Xml.Linq.XName.Get("MultiPlyNestSizeUpdate");
        public static readonly System.Xml.Linq.XName ShowMultiPlyConfirmation = System.Xml.Linq.XName.Get("ShowMultiPlyConfirmation");
        public static readonly System.Xml.Linq.XName ShowMultiPlyCompletion = System.Xml.Linq.XName.Get("ShowMultiPlyCompletion");
      }
    }

    /// <summary>
    /// Methods to build XML elements based on version from ForgeSettings.
    /// </summary>
    public static class ElementBuilder
    {
      /// <summary>
      /// ElementBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicElementBuilderDictionary<ForgeSettings> Builders = new AtomicElementBuilderDictionary<ForgeSettings>(GetBuilders());

      /// <summary>
      /// Define custom ElementBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ForgeSettings>> GetBuilders()
      {
        // Each key is a schema version; adding version 2 means adding Build0002 here and in the
        // ObjectBuilder table under the same number.
        var result = new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ForgeSettings>>();
        result.Add(1, Build0001);
        return result;
      }

      /// <summary>
      /// Builds an XML element representing the given data and version. This should only be called by the root builder, since this method cannot be controlled by specific schema versions.
      /// </summary>
      /// <param name="name">The name of the XML element to be built.</param>
      /// <param name="data">The data to build the XML element with.</param>
      /// <param name="version">The desired version of the XML element to be built, will use the last version if not found.</param>
      public static XElement BuildElement(System.Xml.Linq.XName name, ForgeSettings data, int version)
      {
        // An unknown version, for example 7 when only 1 is registered, falls back to the last
        // entry, so callers never get a missing-key error, but the written element may not be the
        // version they asked for.
        var buildVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
        // The version actually used is written out, not the requested one, so a reader sees 1 even
        // when 7 was asked for.
        var versionAtt = new XAttribute(Constants.Version, buildVersion);
        var builder = Builders[buildVersion];
        // The version attribute comes first, then the property elements produced lazily by the
        // builder.
        return new XElement(name, versionAtt, builder.Invoke(data));
      }

      /// <summary>
      /// Version 0001 XML element builder for ForgeSettings.
      /// </summary>
      static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Build0001(ForgeSettings data)
      {
        // Properties are written under schema version 1; this number must match the dictionary key
        // this method is registered under.
        foreach (var element in AtomicBuilder.BuildPropertyElements<ForgeSettings>(data, 1))
        {
          yield return element;
        }
      }
    }

    /// <summary>
    /// Methods to build ForgeSettings from XML data of various schema versions.
    /// </summary>
    public static class ObjectBuilder
    {
      /// <summary>
      /// ObjectBuilder methods for various XML versions.
      /// </summary>
      static readonly AtomicObjectBuilderDictionary<ForgeSettings> Builders = new AtomicObjectBuilderDictionary<ForgeSettings>(GetBuilders());

      /// <summary>
      /// Define custom ObjectBuilder methods for various XML versions.
      /// </summary>
      static System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<ForgeSettings>> GetBuilders()
      {
        // Keys must mirror the ElementBuilder table, so every version that can be written can also
        // be read back.
        var result = new System.Collections.Generic.Dictionary<int, AtomicObjectBuilderMethod<ForgeSettings>>();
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
      public static ForgeSettings BuildObject(System.Xml.Linq.XElement element, int version, Func<ForgeSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // defaultValueFunction is accepted but not passed on, so a failed build is left to
        // AtomicReader and errorRecord.
        return AtomicReader.BuildObject<ForgeSettings>(Builders, element, version, errorRecord);
      }

      /// <summary>
      /// Version 0001 XML object builder for ForgeSettings.
      /// </summary>
      static ForgeSettings Build0001(System.Xml.Linq.XElement element, AtomicErrorRecord errorRecord)
      {
        // The version passed here must equal the key this reader is registered under.
        return AtomicReader.BuildObject<ForgeSettings>(element, 1, errorRecord);
      }
    }
  }
}
