/*
 * Converts TangentGuideToolSettings between object and XElement form. ElementBuilder writes and
 * ObjectBuilder reads, each through a static table from format version to method that GetBuilders
 * fills once. The only version on both sides is 1, and its methods pass that number to
 * AtomicBuilder or AtomicReader. BuildElement and BuildObject forward the table and the caller's
 * version to those helpers. Constants keeps the one version-1 XName under V0001.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    public static class TangentGuideToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// One dictionary pair, so version 1 is the only layout; a newer one needs a key here
            /// and in the reader table.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<TangentGuideToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<TangentGuideToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, TangentGuideToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(TangentGuideToolSettings data)
            {
                // The number passed must agree with the key this method is stored under.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Created once, on first use of ElementBuilder, from GetBuilders.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<TangentGuideToolSettings> Builders = new AtomicElementBuilderDictionary<TangentGuideToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<TangentGuideToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<TangentGuideToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static TangentGuideToolSettings BuildObject(XElement element, int version, Func<TangentGuideToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static TangentGuideToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Version 1 read path, matching its key in the reader's GetBuilders.
                return AtomicReader.BuildObject<TangentGuideToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<TangentGuideToolSettings> Builders = new AtomicObjectBuilderDictionary<TangentGuideToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName Offset = XName.Get("Offset");
            }
        }
    }
}
