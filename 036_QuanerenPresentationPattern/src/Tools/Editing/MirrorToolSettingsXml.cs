/*
 * Maps MirrorToolSettings to and from XElement form using two nested builder classes. Each class
 * builds a static table from format version to method once, through GetBuilders, and both tables
 * hold only version 1. That entry calls AtomicBuilder.BuildPropertyElements or
 * AtomicReader.BuildObject with the same number 1. The public BuildElement and BuildObject forward
 * the table and the caller's version to those shared helpers. Constants keeps the version-1 XName
 * values together under V0001.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public static class MirrorToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// A single pair in the initializer, so version 1 is the only layout written.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<MirrorToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<MirrorToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, MirrorToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(MirrorToolSettings data)
            {
                // The literal 1 ties this method to its key in GetBuilders; the two must change
                // together.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Built once, when ElementBuilder is first used, from GetBuilders' dictionary.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<MirrorToolSettings> Builders = new AtomicElementBuilderDictionary<MirrorToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<MirrorToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<MirrorToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static MirrorToolSettings BuildObject(XElement element, int version, Func<MirrorToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static MirrorToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads layout 1, matching this method's key in the reader table above.
                return AtomicReader.BuildObject<MirrorToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<MirrorToolSettings> Builders = new AtomicObjectBuilderDictionary<MirrorToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName IsChangingMirrorElementToReference = XName.Get("IsChangingMirrorElementToReference");
                /// <summary>
                /// Both names are XName.Get results, so they are atomized and compare as the same
                /// instance when equal.
                /// </summary>
                public static readonly XName IsReversingContinuousElements = XName.Get("IsReversingContinuousElements");
            }
        }
    }
}
