/*
 * Turns a DuplicateOffsetToolSettings object into an XElement tagged with a Version attribute and
 * turns such an element back into an object. Writing looks up a builder by version in
 * ElementBuilder's table and emits the property elements that builder returns. Reading passes
 * ObjectBuilder's table, the element, the version and an error record to AtomicReader. Both tables
 * are static, are filled once from GetBuilders, and contain only version 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class DuplicateOffsetToolSettingsXml
    {
        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName Offsets = XName.Get("Offsets");
                public static readonly XName OffsetValue = XName.Get("OffsetValue");
                public static readonly XName ExtendTrim = XName.Get("ExtendTrim");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<DuplicateOffsetToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DuplicateOffsetToolSettings>>()
                {
                    { 1, Build0001 }               
                };
            }

            private static readonly AtomicElementBuilderDictionary<DuplicateOffsetToolSettings> Builders = new AtomicElementBuilderDictionary<DuplicateOffsetToolSettings>(GetBuilders());

            public static XElement BuildElement(XName name, DuplicateOffsetToolSettings data, int version)
            {
                // Falls back to the last table entry when the requested version is missing. For
                // example, asking for version 2 with only 1 registered writes Version="1" and uses
                // Build0001.
                var targetVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, targetVersion);
                var builder = Builders[targetVersion];
                // Because the attribute is built from targetVersion, a reader sees the layout that
                // was really written, not the caller's request.
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(DuplicateOffsetToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<DuplicateOffsetToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DuplicateOffsetToolSettings>>()
                {
                    { 1, Build0001 }
                };
            }

            private static readonly AtomicObjectBuilderDictionary<DuplicateOffsetToolSettings> Builders = new AtomicObjectBuilderDictionary<DuplicateOffsetToolSettings>(GetBuilders());

            public static DuplicateOffsetToolSettings BuildObject(XElement element, int version, System.Func<DuplicateOffsetToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Registered under key 1, so it passes version 1, which keeps this method's layout
            /// tied to that table entry.
            /// </summary>
            private static DuplicateOffsetToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<DuplicateOffsetToolSettings>(element, version: 1, record: errorRecord);
            }
        }
    }

}
