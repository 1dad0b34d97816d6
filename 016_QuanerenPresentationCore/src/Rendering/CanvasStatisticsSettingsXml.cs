/*
 * Serializes CanvasStatisticsSettings to and from versioned XML with the same pattern as the other
 * Xml helpers. A version-keyed table of element builders handles writing, and another table of
 * object builders handles reading, each holding only version 1. Writing falls back to the last
 * registered version when asked for an unknown one and records the version it used on the element.
 * Reading hands the element and version to AtomicReader with the read table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Rendering
{
    public static class CanvasStatisticsSettingsXml
    {
        public static class ElementBuilder
        {
            private static readonly AtomicElementBuilderDictionary<CanvasStatisticsSettings> Builders = new AtomicElementBuilderDictionary<CanvasStatisticsSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<CanvasStatisticsSettings>> GetBuilders() =>
                new Dictionary<int, AtomicElementBuilderMethod<CanvasStatisticsSettings>>
                {
                    { 1, Build0001 },
                };

            public static XElement BuildElement(XName name, CanvasStatisticsSettings data, int version)
            {
                // With only version 1 registered, any other requested version, such as 0 or 2, is
                // written as version 1.
                var actualVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                // The attribute name is a string literal because Constants here has no Version
                // field. It converts to the same XName as the Version constants in the other
                // serializers, so readers see the same attribute.
                var versionAttribute = new XAttribute("Version", actualVersion);
                var builder = Builders[actualVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(CanvasStatisticsSettings data) =>
                AtomicBuilder.BuildPropertyElements(data, 1);
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<CanvasStatisticsSettings> Builders =
                new AtomicObjectBuilderDictionary<CanvasStatisticsSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<CanvasStatisticsSettings>> GetBuilders() =>
                new Dictionary<int, AtomicObjectBuilderMethod<CanvasStatisticsSettings>>
                {
                    { 1, Build0001 },
                };

            /// <summary>
            /// AtomicReader chooses from the read table by the given version, and the error record
            /// is passed through to it unchanged.
            /// </summary>
            public static CanvasStatisticsSettings BuildObject(XElement element, int version, Func<CanvasStatisticsSettings> defaultValueFunction,
                AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject(Builders, element, version, errorRecord);

            private static CanvasStatisticsSettings Build0001(XElement element, AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject<CanvasStatisticsSettings>(element, 1, errorRecord);
        }

        public static class Constants
        {
            /**************************
             * DocumentFile File Version 1
             **************************/
            public static class V0001
            {
                /// <summary>
                /// Element names for the five version 1 properties, kept as XName constants.
                /// </summary>
                public static readonly XName IsRenderingCanvasStatisticsExpanded = XName.Get("IsRenderingCanvasStatisticsExpanded");
                public static readonly XName IsSpatialGridStatisticsExpanded = XName.Get("IsSpatialGridStatisticsExpanded");
                public static readonly XName IsCollectingProcessedPrecedingActions = XName.Get("IsCollectingProcessedPrecedingActions");
                public static readonly XName IsProcessedPrecedingActionsInOutputWindow = XName.Get("IsProcessedPrecedingActionsInOutputWindow");
                public static readonly XName SelectedBreakOnPrecedingActionName = XName.Get("SelectedBreakOnPrecedingActionName");
            }
        }
    }
}
