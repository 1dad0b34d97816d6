/*
 * Converts DigitizePatternSettings to and from XML elements by handing work to the shared
 * Quaneren.Core.Serialization atomic builder and reader. ElementBuilder and ObjectBuilder each
 * keep a static table that maps a format version number to a per-version method, and version 1 is
 * the only entry in either table. BuildElement and BuildObject pass that table and the caller's
 * version to AtomicBuilder or AtomicReader. The version 1 methods then call the property-based
 * helpers with a fixed version of 1. Constants.V0001 holds the element names for that layout.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing.Digitizing
{
    public static class DigitizePatternSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Filled once from GetBuilders when the class is initialized, then shared by every
            /// BuildElement call.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<DigitizePatternSettings> Builders =
                new AtomicElementBuilderDictionary<DigitizePatternSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<DigitizePatternSettings>> GetBuilders()
            {
                // Version 1 is the only entry, so writing another version needs a new key with its
                // own BuildNNNN method here, plus a matching entry in ObjectBuilder so that
                // reading and writing stay paired.
                return new Dictionary<int, AtomicElementBuilderMethod<DigitizePatternSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static XElement BuildElement(XName name, DigitizePatternSettings data, int version)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(DigitizePatternSettings data)
            {
                // The literal 1 is passed instead of any caller's version, so this method writes
                // only the version 1 property elements.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<DigitizePatternSettings> Builders =
                new AtomicObjectBuilderDictionary<DigitizePatternSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<DigitizePatternSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DigitizePatternSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static DigitizePatternSettings BuildObject(XElement element, int version, Func<DigitizePatternSettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                // AtomicReader receives the version table, the element, the version and
                // errorRecord, and errorRecord may be null because that is its default.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static DigitizePatternSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads with the fixed version 1 and passes errorRecord through unchanged.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<DigitizePatternSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// The name used by the PatternName value to be digitized
                /// </summary>
                public static readonly XName PatternName = XName.Get("PatternName");

                /// <summary>
                /// The name used by the PatternTool value to be digitized
                /// </summary>
                public static readonly XName PatternTool = XName.Get("PatternTool");

                /// <summary>
                /// The name used by the AddSeam bool
                /// </summary>
                public static readonly XName AddSeam = XName.Get("AddSeam");

                /// <summary>
                /// The names from SeamWidth to KeepElementsConnected have no summary, and like
                /// every name in V0001 they are created without an XML namespace.
                /// </summary>
                public static readonly XName SeamWidth = XName.Get("SeamWidth");

                public static readonly XName SeamTool = XName.Get("SeamTool");

                public static readonly XName ClosePolylines = XName.Get("ClosePolylines");

                public static readonly XName KeepElementsConnected = XName.Get("KeepElementsConnected");
            }
        }
    }
}
