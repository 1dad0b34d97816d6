/*
 * Serializes SeamPresetCollectionData to and from versioned XML. ElementBuilder writes an element
 * with a Version attribute and fills it from the builder registered for that version.
 * ObjectBuilder passes the element, the version and its own version table to AtomicReader to
 * rebuild the object. Both tables hold only version 1, and those builders hand property handling
 * to AtomicBuilder and AtomicReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Editors
{
    public static class SeamPresetCollectionDataXml
    {
        public static class ElementBuilder
        {
            private static readonly AtomicElementBuilderDictionary<SeamPresetCollectionData> Builders = new AtomicElementBuilderDictionary<SeamPresetCollectionData>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<SeamPresetCollectionData>> GetBuilders() => new Dictionary<int, AtomicElementBuilderMethod<SeamPresetCollectionData>>
            {
                { 1, Build0001 },
            };

            public static XElement BuildElement(XName name, SeamPresetCollectionData data, int version)
            {
                // A version with no registered builder falls back to the last key the table
                // enumerates, so a request for version 5 here writes version 1.
                var actualVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                // The attribute records the version actually used rather than the one asked for,
                // so a reader can pick the matching builder.
                var versionAttribute = new XAttribute(Constants.Version, actualVersion);
                var builder = Builders[actualVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(SeamPresetCollectionData data) => AtomicBuilder.BuildPropertyElements(data, 1);
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<SeamPresetCollectionData> Builders = new AtomicObjectBuilderDictionary<SeamPresetCollectionData>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<SeamPresetCollectionData>> GetBuilders() =>
                new Dictionary<int, AtomicObjectBuilderMethod<SeamPresetCollectionData>>
                {
                    { 1, Build0001 },
                };

            public static SeamPresetCollectionData BuildObject(XElement element, int version, Func<SeamPresetCollectionData> defaultValueFunction, AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject(Builders, element, version, errorRecord);

            /// <summary>
            /// The version 1 reader always passes a fixed version 1 to AtomicReader, whatever
            /// version BuildObject was given.
            /// </summary>
            private static SeamPresetCollectionData Build0001(XElement element, AtomicErrorRecord errorRecord) => AtomicReader.BuildObject<SeamPresetCollectionData>(element, 1, errorRecord);
        }

        public static class Constants
        {
            /// <summary>
            /// Root and Version are names shared across versions, while V0001 holds the element
            /// names of the version 1 layout.
            /// </summary>
            public static readonly XName Root = XName.Get("SeamPresetCollectionData");
            public static readonly XName Version = XName.Get("Version");
            
            /**************************
             * SetupTemplate File Version V1
             **************************/
            public static class V0001
            {
                public static readonly XName Presets = XName.Get("Presets");
            }
        }
    }
}
