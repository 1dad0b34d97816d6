/*
 * Serializes LineCreationToolSettings to LINQ to XML and back through the shared Atomic helpers.
 * ElementBuilder and ObjectBuilder each build a version table once, at class initialization, with
 * a single entry for version 1. Their public methods pass that table with the caller's version to
 * AtomicBuilder or AtomicReader. The version-1 methods call those helpers with 1 fixed.
 * Constants.V0001 holds the CoordinateMode name.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class LineCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<LineCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicElementBuilderMethod<LineCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, LineCreationToolSettings data, Int32 version)
            {
                // The data, name and version go to AtomicBuilder untouched, and this class adds
                // only its version table.
                return AtomicBuilder.BuildElement<LineCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(LineCreationToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements<LineCreationToolSettings>(data, 1);
            }

            private static readonly AtomicElementBuilderDictionary<LineCreationToolSettings> Builders = new AtomicElementBuilderDictionary<LineCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<LineCreationToolSettings>> GetBuilders()
            {
                // Each key here is paired with a method that repeats the same number as a literal,
                // so the key and the literal have to be kept in step by hand.
                return new Dictionary<Int32, AtomicObjectBuilderMethod<LineCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static LineCreationToolSettings BuildObject(XElement element, Int32 version, Func<LineCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<LineCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static LineCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<LineCreationToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// The CLR runs static initialization once per type, so concurrent first calls all see
            /// one fully built table.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<LineCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<LineCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                /// <summary>
                /// A local name only, with no namespace. It has the same text as Bezier's
                /// CoordinateMode, and XName.Get returns the same atomized instance for both.
                /// </summary>
                public static readonly XName CoordinateMode = XName.Get("CoordinateMode");
            }
        }
    }
}
