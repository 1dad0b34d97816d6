/*
 * Turns SecurityUser objects into XElement trees and back, picking the conversion routine by
 * format version from tables keyed by version number. Writing looks up a builder, stamps the
 * chosen version as an attribute and wraps the property elements it returns; a list becomes one
 * child element per user. Reading hands the whole version table to AtomicReader, and list reading
 * applies the single-object reader to each child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Data
{
    /// <summary>
    /// A static class that contains methods for serializing and de-serializing <see cref="SecurityUser"/> to and from <see cref="XElement"/>.
    /// </summary>
    public static class SecurityUserXml
    {
        /// <summary>
        /// XML names shared by the builders; Version names the attribute that BuildElement writes
        /// onto each element.
        /// </summary>
        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName Name = XName.Get("Name");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<SecurityUser>> GetBuilders() => new Dictionary<int, AtomicElementBuilderMethod<SecurityUser>>
            {
                { 1, Build0001 }
            };

            /// <summary>
            /// Created once when ElementBuilder is first used; a new format needs its key and
            /// method added in GetBuilders.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<SecurityUser> Builders = new AtomicElementBuilderDictionary<SecurityUser>(GetBuilders());

            public static XElement BuildElement(XName name, SecurityUser data, int version)
            {
                // Unknown versions fall back to the key of the last table entry: with only key 1
                // registered, a request for version 5 builds with version 1.
                int listKey = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;

                // The attribute records the version actually used, not the one requested.
                XAttribute versionAttribute = new XAttribute(Constants.Version, listKey);
                AtomicElementBuilderMethod<SecurityUser> builderMethod = Builders[listKey];

                return new XElement(name, versionAttribute, builderMethod(data));
            }

            public static XElement BuildFromList(XName name, List<SecurityUser> data, int version)
            {
                // Each child is named after its item's runtime type name, so a derived type gets
                // its own element name.
                return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(SecurityUser data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1, null);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<SecurityUser>> GetBuilders() => new Dictionary<int, AtomicObjectBuilderMethod<SecurityUser>>
            {
                { 1, Build0001 }
            };

            private static readonly AtomicObjectBuilderDictionary<SecurityUser> Builders = new AtomicObjectBuilderDictionary<SecurityUser>(GetBuilders());

            public static SecurityUser BuildObject(XElement element, int version, Func<SecurityUser> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            public static List<SecurityUser> BuildList(XElement element, int version, Func<List<SecurityUser>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Reads each child element with the same version and one shared errorRecord, in
                // document order.
                return new List<SecurityUser>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
                
            }

            private static SecurityUser Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<SecurityUser>(element, 1, errorRecord, null);
            }
        }
    }
}
