/*
 * Serializes BreakToolSettings to XML and deserializes it, through two nested classes that mirror
 * each other. Each class holds a static table from format version to a build method, filled once
 * from GetBuilders. The only registered version is 1 on both sides, and its methods forward to
 * AtomicBuilder.BuildPropertyElements or AtomicReader.BuildObject with that same number.
 * BuildElement and BuildObject receive the caller's version and pass it with the table to those
 * helpers. Constants gathers the version-1 XName values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public static class BreakToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Adding a version means a new BuildNNNN method and a new pair here, plus the same on
            /// the ObjectBuilder side.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<BreakToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<BreakToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, BreakToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(BreakToolSettings data)
            {
                // Property elements for layout 1; the number must match the table key above.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            static readonly AtomicElementBuilderDictionary<BreakToolSettings> Builders = new AtomicElementBuilderDictionary<BreakToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<BreakToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<BreakToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static BreakToolSettings BuildObject(XElement element, int version, Func<BreakToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static BreakToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Builds the object from the version-1 layout; the argument 1 mirrors this
                // method's key in GetBuilders.
                return AtomicReader.BuildObject<BreakToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<BreakToolSettings> Builders = new AtomicObjectBuilderDictionary<BreakToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// Two XName values are declared for version 1; XName.Get returns atomized
                /// instances, so equal names are the same object.
                /// </summary>
                public static readonly XName IsGeometryPointsIncludedInMarquee = XName.Get("IsGeometryPointsIncludedInMarquee");
                public static readonly XName IsIntersectionsIncludedInMarquee = XName.Get("IsIntersectionsIncludedInMarquee");
            }
        }
    }
}
