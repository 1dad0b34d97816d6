/*
 * Writes a DuplicateDeltaToolSettings object as a versioned XElement and reads it back.
 * ElementBuilder picks a version, stamps it on the element as a Version attribute and fills the
 * element with the property elements from that version's builder. ObjectBuilder passes its own
 * version table, the element and an error record to AtomicReader. Each table is built once, by its
 * static field initializer, before the class is first used, and each registers only version 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class DuplicateDeltaToolSettingsXml
    {
        public static class Constants
        {
            /// <summary>
            /// Name of the attribute that BuildElement writes to record which version's builder
            /// produced the element.
            /// </summary>
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName DeltaX = XName.Get("DeltaX");
                public static readonly XName DeltaY = XName.Get("DeltaY");
                public static readonly XName CopyCount = XName.Get("CopyCount");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<DuplicateDeltaToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DuplicateDeltaToolSettings>>()
                {
                    { 1, Build0001 }               
                };
            }

            private static readonly AtomicElementBuilderDictionary<DuplicateDeltaToolSettings> Builders = new AtomicElementBuilderDictionary<DuplicateDeltaToolSettings>(GetBuilders());

            public static XElement BuildElement(XName name, DuplicateDeltaToolSettings data, int version)
            {
                // An unregistered version falls back to the table's last entry instead of failing.
                // With only version 1 registered, a request for version 3 or 0 yields
                // targetVersion 1, so the attribute always names a version that has a builder.
                var targetVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, targetVersion);
                var builder = Builders[targetVersion];
                // The attribute carries the version actually used rather than the one requested,
                // followed by the child elements the builder returns.
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(DuplicateDeltaToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<DuplicateDeltaToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DuplicateDeltaToolSettings>>()
                {
                    { 1, Build0001 }
                };
            }

            private static readonly AtomicObjectBuilderDictionary<DuplicateDeltaToolSettings> Builders = new AtomicObjectBuilderDictionary<DuplicateDeltaToolSettings>(GetBuilders());

            public static DuplicateDeltaToolSettings BuildObject(XElement element, int version, System.Func<DuplicateDeltaToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static DuplicateDeltaToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // The literal 1 has to equal this method's key in GetBuilders, so that the version
                // table and the reader agree.
                return AtomicReader.BuildObject<DuplicateDeltaToolSettings>(element, version: 1, record: errorRecord);
            }
        }
    }
}
