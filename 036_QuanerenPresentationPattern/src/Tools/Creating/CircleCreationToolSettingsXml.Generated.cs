/*
 * Provides the XML write and read entry points for CircleCreationToolSettings on top of the Atomic
 * serialization helpers. ElementBuilder and ObjectBuilder each hold a version table, built once
 * when the class initializes, whose only key is version 1. Each forwards its table with the
 * caller's version to AtomicBuilder or AtomicReader. No element-name constants are declared here.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class CircleCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<CircleCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicElementBuilderMethod<CircleCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, CircleCreationToolSettings data, Int32 version)
            {
                // Forwards the caller's version as it is, although version 1 is the only key the
                // table holds.
                return AtomicBuilder.BuildElement<CircleCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(CircleCreationToolSettings data)
            {
                // The fixed version 1 ties this method to its table key rather than to the version
                // the caller asked for.
                return AtomicBuilder.BuildPropertyElements<CircleCreationToolSettings>(data, 1);
            }

            private static readonly AtomicElementBuilderDictionary<CircleCreationToolSettings> Builders = new AtomicElementBuilderDictionary<CircleCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<CircleCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<CircleCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static CircleCreationToolSettings BuildObject(XElement element, Int32 version, Func<CircleCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<CircleCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static CircleCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<CircleCreationToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Initialized once, as part of ObjectBuilder's static initialization, and then shared
            /// by all reads.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<CircleCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<CircleCreationToolSettings>(GetBuilders());
        }
    }
}
