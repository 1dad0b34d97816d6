/*
 * Converts a MergeToolSettings object to an XElement and back, through two tables that map a
 * format version to a builder method. Writing passes ElementBuilder's table, the name, the object
 * and the version to AtomicBuilder.BuildElement. Reading passes ObjectBuilder's table, the
 * element, the version and an error record to AtomicReader.BuildObject. Only version 1 is
 * registered in either table, and its methods leave the per-property work to the shared helpers.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class MergeToolSettingsXml
    {
        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// These XName fields are atomized by XName.Get, so they are reference-equal to any
                /// XName with the same local name and no namespace.
                /// </summary>
                public static readonly XName MergeDistance = XName.Get("MergeDistance");
                public static readonly XName IsSmoothingEnabled = XName.Get("IsSmoothingEnabled");
                public static readonly XName Tolerance = XName.Get("Tolerance");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<MergeToolSettings>> GetBuilders()
            {
                // Maps version 1 to Build0001. A new version needs an entry here and a matching
                // entry in ObjectBuilder's map.
                return new Dictionary<int, AtomicElementBuilderMethod<MergeToolSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicElementBuilderDictionary<MergeToolSettings> Builders = new AtomicElementBuilderDictionary<MergeToolSettings>(GetBuilders());

            public static XElement BuildElement(XName name, MergeToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(MergeToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<MergeToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<MergeToolSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicObjectBuilderDictionary<MergeToolSettings> Builders = new AtomicObjectBuilderDictionary<MergeToolSettings>(GetBuilders());

            public static MergeToolSettings BuildObject(XElement element, int version, System.Func<MergeToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static MergeToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // The explicit version 1 must stay equal to this method's key in GetBuilders.
                return AtomicReader.BuildObject<MergeToolSettings>(element, version: 1, record: errorRecord);
            }
        }
    }
}
