/*
 * Converts a CombineEntitiesSettings object to an XElement and back, with each direction driven by
 * a table that maps a format version number to a builder method. ElementBuilder.BuildElement
 * passes its table, the element name, the object and the requested version to AtomicBuilder.
 * ObjectBuilder.BuildObject passes its table, the element, the version and an error record to
 * AtomicReader. Both tables hold only version 1, whose methods hand the per-property work to the
 * shared serialization helpers.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class CombineEntitiesSettingsXml
    {
        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// XName.Get atomizes names, so this field is the same instance as any other XName
                /// with this local name and no namespace, and compares equal to it by reference.
                /// </summary>
                public static readonly XName ShowResultsDialog = XName.Get("ShowResultsDialog");
            }
        }

        public static class ElementBuilder
        {
            /// <summary>
            /// Returns a fresh map keyed by version with a single entry, 1 to Build0001. A new
            /// format version needs its own key here and a matching key in ObjectBuilder's table.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<CombineEntitiesSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<CombineEntitiesSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicElementBuilderDictionary<CombineEntitiesSettings> Builders = new AtomicElementBuilderDictionary<CombineEntitiesSettings>(GetBuilders());

            public static XElement BuildElement(XName name, CombineEntitiesSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(CombineEntitiesSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<CombineEntitiesSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<CombineEntitiesSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicObjectBuilderDictionary<CombineEntitiesSettings> Builders = new AtomicObjectBuilderDictionary<CombineEntitiesSettings>(GetBuilders());

            public static CombineEntitiesSettings BuildObject(XElement element, int version, System.Func<CombineEntitiesSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static CombineEntitiesSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // The literal version 1 must match the key this method is registered under in
                // GetBuilders.
                return AtomicReader.BuildObject<CombineEntitiesSettings>(element, version: 1, record: errorRecord);
            }
        }
    }
}
