/*
 * Converts NestSettings to and from XML elements through the shared atomic serialization helpers.
 * ElementBuilder and ObjectBuilder each keep a static table that maps a format version number to a
 * method, and version 1 is the only entry in each. BuildElement and BuildObject hand that table
 * and the caller's version to AtomicBuilder or AtomicReader. The version 1 methods then call the
 * property-based helpers with a fixed 1. Constants.V0001 lists the element names for that layout,
 * and one of those names differs from its member.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
    public static class NestSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Filled once from GetBuilders during class initialization; key 1 maps to Build0001.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<NestSettings> Builders =
                new AtomicElementBuilderDictionary<NestSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<NestSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<NestSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static XElement BuildElement(XName name, NestSettings data, int version)
            {
                // Passes the name, data and requested version, together with the version table, to
                // AtomicBuilder.BuildElement.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(NestSettings data)
            {
                // Uses the literal 1, so this method produces version 1 property elements however
                // it is reached.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<NestSettings> Builders =
                new AtomicObjectBuilderDictionary<NestSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<NestSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<NestSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static NestSettings BuildObject(XElement element, int version, Func<NestSettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                // Forwards the version table, element, version and errorRecord to AtomicReader,
                // and errorRecord is null unless the caller supplies one.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static NestSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the element as version 1 and passes errorRecord on unchanged.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<NestSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// In this set the constant CopyDuplicateDeltaSettings is bound to the text
            /// CopyCopySettings, so the element name differs from the member name. Code that
            /// matches the element by string instead of through this constant has to use
            /// CopyCopySettings. All the other names match their members, and none carries a
            /// namespace.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The name used by the NestingLength value
                /// </summary>
                public static readonly XName NestingLength = XName.Get("NestingLength");

                /// <summary>
                /// The name used by the ShowHorizontalNestedLine value
                /// </summary>
                public static readonly XName ShowHorizontalNestedLine = XName.Get("ShowHorizontalNestedLine");

                /// <summary>
                /// The name used by the ShowVerticalNestedLine value
                /// </summary>
                public static readonly XName ShowVerticalNestedLine = XName.Get("ShowVerticalNestedLine");

                /// <summary>
                /// The name used by the CopyDuplicateDeltaSettings value
                /// </summary>
                public static readonly XName CopyDuplicateDeltaSettings = XName.Get("CopyCopySettings");

                /// <summary>
                /// The name used by the CopyArraySettings data value
                /// </summary>
                public static readonly XName CopyArraySettings = XName.Get("CopyArraySettings");

                /// <summary>
                /// The name used by the DefaultTargetBiteSize
                /// </summary>
                public static readonly XName DefaultTargetBiteSize = XName.Get("DefaultTargetBiteSize");

                /// <summary>
                /// The name used by the ConveyorNestLengthOverride
                /// </summary>
                public static readonly XName ConveyorNestLengthOverride = XName.Get("ConveyorNestLengthOverride");

                /// <summary>
                /// The name used by the EnableSpecialPlacement value.
                /// </summary>
                public static readonly XName EnableSpecialPlacement = XName.Get("EnableSpecialPlacement");

                /// <summary>
                /// The name used by the CutCopyRestrictionCondition value.
                /// </summary>
                public static readonly XName CutCopyRestrictionCondition = XName.Get("CutCopyRestrictionCondition");
            }
        }
    }
}
