/*
 * Writes BreakAtCornersToolSettings into an XElement and reads it back, one nested class per
 * direction. ElementBuilder and ObjectBuilder each build a static table that maps a format version
 * to a method. Version 1 is the only entry on either side, and its methods pass that same number
 * to AtomicBuilder or AtomicReader. Public calls hand the table and the caller's version to those
 * shared helpers. Constants keeps the XName values for version 1 in V0001.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public static class BreakAtCornersToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// A dictionary initializer with one pair, so version 1 is the only layout this writer
            /// knows.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<BreakAtCornersToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<BreakAtCornersToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, BreakAtCornersToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(BreakAtCornersToolSettings data)
            {
                // The 1 passed here has to agree with the dictionary key, or the table would label
                // one layout and produce another.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Static initializer that runs once, before the first use of ElementBuilder, wrapping
            /// GetBuilders' result.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<BreakAtCornersToolSettings> Builders = new AtomicElementBuilderDictionary<BreakAtCornersToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<BreakAtCornersToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<BreakAtCornersToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static BreakAtCornersToolSettings BuildObject(XElement element, int version, Func<BreakAtCornersToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static BreakAtCornersToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<BreakAtCornersToolSettings>(element, 1, errorRecord);
            }
            /// <summary>
            /// Same one-time setup as the writer's table, built from the reader's own GetBuilders.
            /// </summary>
            static readonly AtomicObjectBuilderDictionary<BreakAtCornersToolSettings> Builders = new AtomicObjectBuilderDictionary<BreakAtCornersToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName MinimumAngle = XName.Get("MinimumAngle");
            }
        }
    }
}
