/*
 * Converts PatternDuplicateDeltaSettings to and from XML elements through the shared atomic
 * serialization helpers. It follows the same layout as the other settings converters, except that
 * ObjectBuilder is declared before ElementBuilder. Each keeps a static table from version number
 * to method, and version 1 is the only entry. The public entry points pass that table and the
 * caller's version to AtomicReader or AtomicBuilder. The version 1 methods call the property
 * helpers with 1, and Constants.V0001 uses the same DeltaX and DeltaY names as
 * CopyDuplicateDeltaSettingsXml.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public static class PatternDuplicateDeltaSettingsXml
    {
        public static class ObjectBuilder
        {
            /// <summary>
            /// The reading-side table is built once from GetBuilders when ObjectBuilder is
            /// initialized, and its single key is 1.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<PatternDuplicateDeltaSettings> Builders =
                new AtomicObjectBuilderDictionary<PatternDuplicateDeltaSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<PatternDuplicateDeltaSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<PatternDuplicateDeltaSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static PatternDuplicateDeltaSettings BuildObject(XElement element, int version, Func<PatternDuplicateDeltaSettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                // Forwards the version table, element, version and errorRecord to AtomicReader,
                // and errorRecord defaults to null.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static PatternDuplicateDeltaSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads with the fixed version 1 and passes errorRecord through as it was given.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<PatternDuplicateDeltaSettings>(element, 1, errorRecord);
            }
        }

        public static class ElementBuilder
        {
            /// <summary>
            /// The writing-side table mirrors the one in ObjectBuilder, so the two directions
            /// register the same single version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<PatternDuplicateDeltaSettings> Builders =
                new AtomicElementBuilderDictionary<PatternDuplicateDeltaSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<PatternDuplicateDeltaSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<PatternDuplicateDeltaSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static XElement BuildElement(XName name, PatternDuplicateDeltaSettings data, int version)
            {
                // Hands the version table, the element name, the data and the caller's version to
                // AtomicBuilder.BuildElement.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(PatternDuplicateDeltaSettings data)
            {
                // The literal 1 means this method writes only the version 1 property elements.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        /// <summary>
        /// Various constants.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// V0001 constants.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The name used by the X-offset member.
                /// </summary>
                public static readonly XName DeltaX = XName.Get("DeltaX");

                /// <summary>
                /// The name used by the Y-offset member.
                /// </summary>
                public static readonly XName DeltaY = XName.Get("DeltaY");
            }
        }
    }
}
