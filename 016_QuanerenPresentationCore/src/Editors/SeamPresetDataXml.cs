/*
 * Serializes SeamPresetData, singly or as a list, to and from versioned XML. ElementBuilder uses
 * the builder for the requested version, or the last registered one when that version is unknown,
 * and stamps the element with the version it used. BuildFromList wraps one such element for each
 * preset. ObjectBuilder reverses this through AtomicReader, and BuildList reads each child back
 * with the same version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Editors
{
    public static class SeamPresetDataXml
    {
        public static class ElementBuilder
        {
            private static readonly AtomicElementBuilderDictionary<SeamPresetData> Builders = new AtomicElementBuilderDictionary<SeamPresetData>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<SeamPresetData>> GetBuilders() => new Dictionary<int, AtomicElementBuilderMethod<SeamPresetData>>
            {
                { 1, Build0001 },
            };

            public static XElement BuildElement(XName name, SeamPresetData data, int version)
            {
                // Unknown versions fall back to the last enumerated key, and with only version 1
                // registered, a request for version 3 writes version 1.
                var actualVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, actualVersion);
                var builder = Builders[actualVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            public static XElement BuildFromList(XName name, List<SeamPresetData> data, int version)
            {
                // Each child is named after the preset's runtime type name rather than a constant,
                // and each carries its own Version attribute. An empty list yields an empty
                // wrapper element.
                return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(SeamPresetData data) => AtomicBuilder.BuildPropertyElements(data, 1);
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<SeamPresetData> Builders = new AtomicObjectBuilderDictionary<SeamPresetData>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<SeamPresetData>> GetBuilders() =>
                new Dictionary<int, AtomicObjectBuilderMethod<SeamPresetData>>
                {
                    { 1, Build0001 },
                };

            public static SeamPresetData BuildObject(XElement element, int version, Func<SeamPresetData> defaultValueFunction, AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject(Builders, element, version, errorRecord);

            public static List<SeamPresetData> BuildList(XElement element, int version, Func<List<SeamPresetData>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Every child element is read regardless of its name, all with the version passed
                // in, and each is built with a null default function. A wrapper with no children
                // gives an empty list.
                return new List<SeamPresetData>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
            }
            private static SeamPresetData Build0001(XElement element, AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject<SeamPresetData>(element, 1, errorRecord);
        }

        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");
            
            /**************************
             * SetupTemplate File Version V1
             **************************/
            public static class V0001
            {
                /// <summary>
                /// Element names for the version 1 preset properties: name, width, tool reference
                /// and active flag.
                /// </summary>
                public static readonly XName Name = XName.Get("Name");
                public static readonly XName Width = XName.Get("Width");
                public static readonly XName ToolReference = XName.Get("ToolReference");
                public static readonly XName IsActive = XName.Get("IsActive");
            }
        }
    }
}
