/*
 * Saves DistanceGuideToolSettings as an XElement and loads it back. Writing goes through
 * ElementBuilder and reading through ObjectBuilder, each keeping a static table from format
 * version to a build method. Both tables are made once from GetBuilders and hold only version 1,
 * whose methods pass that number to AtomicBuilder or AtomicReader. The public methods give the
 * shared helpers the table and the version the caller asks for. Constants holds the one version-1
 * XName.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    public static class DistanceGuideToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Version 1 is the only key, so new layouts need a method and an entry added here and
            /// on the reading side.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<DistanceGuideToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DistanceGuideToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, DistanceGuideToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(DistanceGuideToolSettings data)
            {
                // The 1 must match the key under which Build0001 is registered.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Static initializer that runs once, before ElementBuilder is first used.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<DistanceGuideToolSettings> Builders = new AtomicElementBuilderDictionary<DistanceGuideToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<DistanceGuideToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DistanceGuideToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static DistanceGuideToolSettings BuildObject(XElement element, int version, Func<DistanceGuideToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static DistanceGuideToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the version-1 layout; the argument agrees with this method's table key.
                return AtomicReader.BuildObject<DistanceGuideToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<DistanceGuideToolSettings> Builders = new AtomicObjectBuilderDictionary<DistanceGuideToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName Radius = XName.Get("Radius");
            }
        }
    }
}
