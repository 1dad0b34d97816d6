/*
 * Turns ExtendTrimToolSettings into an XElement and back again. ElementBuilder holds the writing
 * side and ObjectBuilder the reading side, each with a static table from format version to a build
 * method. Both tables are filled once from their GetBuilders and hold only version 1, whose
 * methods pass that same number to AtomicBuilder or AtomicReader. The public BuildElement and
 * BuildObject give the table and the requested version to those shared helpers. Constants lists
 * six XName values for version 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public static class ExtendTrimToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Only version 1 is registered, so any new layout needs a method and a key added here
            /// and in the reader's table.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<ExtendTrimToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<ExtendTrimToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, ExtendTrimToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(ExtendTrimToolSettings data)
            {
                // The 1 given to BuildPropertyElements must agree with the key Build0001 is stored
                // under.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Created once, on first use of ElementBuilder, from the dictionary GetBuilders
            /// returns.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<ExtendTrimToolSettings> Builders = new AtomicElementBuilderDictionary<ExtendTrimToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<ExtendTrimToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<ExtendTrimToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static ExtendTrimToolSettings BuildObject(XElement element, int version, Func<ExtendTrimToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static ExtendTrimToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads layout 1; keep this number equal to the dictionary key that points here.
                return AtomicReader.BuildObject<ExtendTrimToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<ExtendTrimToolSettings> Builders = new AtomicObjectBuilderDictionary<ExtendTrimToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// Six names belong to version 1; XName.Get atomizes them, so each equal name is a
                /// single shared instance.
                /// </summary>
                public static readonly XName IsDirectionInvertingAllowed = XName.Get("IsDirectionInvertingAllowed");
                public static readonly XName IsExtendingAllowed = XName.Get("IsExtendingAllowed");
                public static readonly XName IsExtendingToRayAllowed = XName.Get("IsExtendingToRayAllowed");
                public static readonly XName IsTrimmingAllowed = XName.Get("IsTrimmingAllowed");
                public static readonly XName IsTrimmingToRayAllowed = XName.Get("IsTrimmingToRayAllowed");
                public static readonly XName SegmentTrimmingMode = XName.Get("SegmentTrimmingMode");
            }
        }
    }
}
