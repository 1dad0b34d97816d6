/*
 * Serializes a DuplicatePolarArrayToolSettings object to a versioned XElement and rebuilds it from
 * one. ElementBuilder resolves the version against its builder table, records the resolved number
 * in a Version attribute and adds the property elements from the matching builder. ObjectBuilder
 * forwards its table, the element, the version and an error record to AtomicReader. Adding a
 * format version means a new pair of Build methods, registered under the same key in both
 * GetBuilders maps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class DuplicatePolarArrayToolSettingsXml
    {
        public static class Constants
        {
            /// <summary>
            /// Attribute name under which BuildElement stores the version it resolved.
            /// </summary>
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName AngleToFill = XName.Get("AngleToFill");
                public static readonly XName Count = XName.Get("Count");
                public static readonly XName CenterX = XName.Get("CenterX");
                public static readonly XName CenterY = XName.Get("CenterY");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<DuplicatePolarArrayToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DuplicatePolarArrayToolSettings>>()
                {
                    { 1, Build0001 }               
                };
            }

            /// <summary>
            /// Created once by the static initializer from GetBuilders, so lookups in BuildElement
            /// see a fixed set of versions.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<DuplicatePolarArrayToolSettings> Builders = new AtomicElementBuilderDictionary<DuplicatePolarArrayToolSettings>(GetBuilders());

            public static XElement BuildElement(XName name, DuplicatePolarArrayToolSettings data, int version)
            {
                // Keeps the requested version only if it has a builder, and otherwise takes the
                // last key. With the single entry 1, a request for 7 resolves to 1, so the indexer
                // on the next lines cannot miss.
                var targetVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, targetVersion);
                var builder = Builders[targetVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(DuplicatePolarArrayToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<DuplicatePolarArrayToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DuplicatePolarArrayToolSettings>>()
                {
                    { 1, Build0001 }
                };
            }

            private static readonly AtomicObjectBuilderDictionary<DuplicatePolarArrayToolSettings> Builders = new AtomicObjectBuilderDictionary<DuplicatePolarArrayToolSettings>(GetBuilders());

            public static DuplicatePolarArrayToolSettings BuildObject(XElement element, int version, System.Func<DuplicatePolarArrayToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Passes version 1 to match its key in GetBuilders.
            /// </summary>
            private static DuplicatePolarArrayToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<DuplicatePolarArrayToolSettings>(element, version: 1, record: errorRecord);
            }
        }

    }
}
