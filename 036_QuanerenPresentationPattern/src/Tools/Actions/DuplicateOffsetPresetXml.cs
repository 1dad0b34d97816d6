/*
 * Writes DuplicateOffsetPreset objects as versioned XElements and reads them back, one at a time
 * or as a list. For a single preset, BuildElement stamps the chosen version as an attribute and
 * adds the builder's property elements, and BuildObject passes the element and its version table
 * to AtomicReader. BuildFromList and BuildList wrap these methods. They write one child per preset
 * under a container element and read each child of a container back, so every item keeps its own
 * Version attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class DuplicateOffsetPresetXml
    {
        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName Name = XName.Get("Name");
                public static readonly XName Offset = XName.Get("Offset");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<DuplicateOffsetPreset>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DuplicateOffsetPreset>>()
                {
                    { 1, Build0001 }               
                };
            }

            private static readonly AtomicElementBuilderDictionary<DuplicateOffsetPreset> Builders = new AtomicElementBuilderDictionary<DuplicateOffsetPreset>(GetBuilders());

            public static XElement BuildElement(XName name, DuplicateOffsetPreset data, int version)
            {
                // A version with no builder falls back to the last registered entry, so with only
                // version 1 present the attribute reads 1 whatever was requested.
                var targetVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, targetVersion);
                var builder = Builders[targetVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            public static XElement BuildFromList(XName name, List<DuplicateOffsetPreset> data, int version)
            {
                // Each child element is named after the preset's runtime type, so a subclass
                // instance gets its subclass name. Every item uses the same requested version, an
                // empty list yields an empty container, and a null item throws from GetType.
                return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(DuplicateOffsetPreset data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<DuplicateOffsetPreset>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DuplicateOffsetPreset>>()
                {
                    { 1, Build0001 }
                };
            }

            private static readonly AtomicObjectBuilderDictionary<DuplicateOffsetPreset> Builders = new AtomicObjectBuilderDictionary<DuplicateOffsetPreset>(GetBuilders());

            public static DuplicateOffsetPreset BuildObject(XElement element, int version, System.Func<DuplicateOffsetPreset> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            public static List<DuplicateOffsetPreset> BuildList(XElement element, int version, System.Func<List<DuplicateOffsetPreset>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Child names are not checked, so every child is read as a preset, in document
                // order, with the one shared error record. The List constructor runs the Select at
                // once, and a container with no children gives an empty list.
                return new List<DuplicateOffsetPreset>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
            }

            private static DuplicateOffsetPreset Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<DuplicateOffsetPreset>(element, version: 1, record: errorRecord);
            }
        }
    }
}
