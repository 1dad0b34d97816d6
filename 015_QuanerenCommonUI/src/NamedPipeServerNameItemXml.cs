/*
 * Converts NamedPipeServerNameItem objects to and from XML using tables of builders keyed by
 * format version. ElementBuilder writes an element that carries a Version attribute, using the
 * requested version's builder or else the last one registered. ObjectBuilder hands reading to
 * AtomicReader with its own version table. Both tables hold only version 1, whose builders defer
 * to the property-by-property helpers AtomicBuilder and AtomicReader. Lists become an outer
 * element with one child per item.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Common.UI
{
    public static class NamedPipeServerNameItemXml
    {
        #region XML Constants

        public static class Constants
        {
            /// <summary>
            /// Name of the attribute where BuildElement records the format version it actually
            /// used.
            /// </summary>
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName ServerName = XName.Get("ServerName");
                public static readonly XName DisplayName = XName.Get("DisplayName");
                public static readonly XName Timestamp = XName.Get("Timestamp");
            }
        }

        #endregion XML Constants

        #region XML Element Builder

        public static class ElementBuilder
        {
            /// <summary>
            /// Built once from GetBuilders and maps each format version to its writer method.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<NamedPipeServerNameItem> Builders = new AtomicElementBuilderDictionary<NamedPipeServerNameItem>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<NamedPipeServerNameItem>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<NamedPipeServerNameItem>>
                {
                    { 1, Build0001 }
                };
            }

            public static XElement BuildElement(XName name, NamedPipeServerNameItem data, int version)
            {
                // An unregistered version falls back to the last entry Builders enumerates; for
                // example, a request for version 5 when only 1 is registered writes version 1, and
                // the attribute records 1, not 5.
                int realVersion = Builders.ContainsKey(version)
                    ? version
                    : Builders.Last().Key;

                XAttribute versionAttribute = new XAttribute(Constants.Version, realVersion);
                AtomicElementBuilderMethod<NamedPipeServerNameItem> builder = Builders[realVersion];

                // The element holds the version attribute first, followed by the child elements
                // the builder yields.
                return new XElement(name, versionAttribute, builder(data));
            }
            
            public static XElement BuildFromList(XName name, List<NamedPipeServerNameItem> data, int version)
            {
                // Each child element is named after the item's runtime type name through the
                // implicit string-to-XName conversion, so items of a derived type get a
                // differently named element.
                return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(NamedPipeServerNameItem data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        #endregion XML Element Builder

        #region XML Object Builder

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<NamedPipeServerNameItem> Builders = new AtomicObjectBuilderDictionary<NamedPipeServerNameItem>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<NamedPipeServerNameItem>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<NamedPipeServerNameItem>>
                {
                    { 1, Build0001 }
                };
            }

            public static NamedPipeServerNameItem BuildObject(XElement element, int version, System.Func<NamedPipeServerNameItem> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Passes the version table, the element, the requested version and the error
                // record to AtomicReader, which returns the item.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            public static List<NamedPipeServerNameItem> BuildList(XElement element, int version, System.Func<List<NamedPipeServerNameItem>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Each child element is read as one item with the same version and error record,
                // in document order; an element with no children gives an empty list.
                return new List<NamedPipeServerNameItem>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
            }

            static NamedPipeServerNameItem Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Need to pass in the correct version, even though mine is the first one, so that the reader will know 
                // which version of GetXName to call. 
                return AtomicReader.BuildObject<NamedPipeServerNameItem>(element, 1, errorRecord);
            }
        }
        #endregion XML Object Builder
    }
}
