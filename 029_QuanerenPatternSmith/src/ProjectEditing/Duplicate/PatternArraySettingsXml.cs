/*
 * Converts PatternArraySettings to and from XML through tables of builders keyed by format
 * version. ElementBuilder turns settings into an element and ObjectBuilder reads an element back;
 * each hands its table and the requested version to the shared AtomicBuilder or AtomicReader
 * routine. Both tables hold only version 1, whose builders use the generic property-based
 * routines. Constants keeps the version 1 element names.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    /// <summary>
    /// Reads and writes PatternArraySettings as XML, with one builder per format version in each direction.
    /// </summary>
    public static class PatternArraySettingsXml
    {
        public static class ElementBuilder
        {
            private static readonly AtomicElementBuilderDictionary<PatternArraySettings> Builders =
                new AtomicElementBuilderDictionary<PatternArraySettings>(GetBuilders());

            /// <summary>
            /// Keyed by format version. ObjectBuilder's table holds the same single version 1, so
            /// what is written here can be read back.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<PatternArraySettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<PatternArraySettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// The version picks the entry from Builders, and the element gets the caller's name.
            /// With version 1 this runs Build0001 for the content.
            /// </summary>
            public static XElement BuildElement(XName name, PatternArraySettings data, int version)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Version 1 writes the settings' properties as child elements through the generic
            /// property builder, with 1 passed as the version.
            /// </summary>
            private static IEnumerable<XElement> Build0001(PatternArraySettings data)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<PatternArraySettings> Builders =
                new AtomicObjectBuilderDictionary<PatternArraySettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<PatternArraySettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<PatternArraySettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static PatternArraySettings BuildObject(XElement element, int version, Func<PatternArraySettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Version 1 reads the settings back through the generic property reader, reporting
            /// problems into errorRecord when one is given.
            /// </summary>
            private static PatternArraySettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<PatternArraySettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// Element names for version 1, fixed because saved files carry them.
            /// </summary>
            public static class V0001
            {
                public static readonly XName Rows = XName.Get("Rows");
                public static readonly XName Columns = XName.Get("Columns");
                public static readonly XName LineRemovalTolerance = XName.Get("LineRemovalTolerance");
            }
        }
    }
}
