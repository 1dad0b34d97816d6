/*
 * Turns ArcCreationToolSettings into LINQ to XML elements and back through the shared Atomic
 * serialization helpers. For writing, ElementBuilder keeps a static table that maps version 1 to a
 * method asking AtomicBuilder for the version-1 property elements, and BuildElement passes that
 * table with the element name and the requested version. ObjectBuilder follows the same path for
 * reading through AtomicReader and also carries an error record. Each table is built once, when
 * its class is first initialized, and every call shares it.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class ArcCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            /// <summary>
            /// The collection initializer calls Add, so a repeated version key would throw during
            /// static initialization. After that, every later use of ElementBuilder would fail.
            /// </summary>
            private static Dictionary<Int32, AtomicElementBuilderMethod<ArcCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicElementBuilderMethod<ArcCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, ArcCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<ArcCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(ArcCreationToolSettings data)
            {
                // The version here is the literal 1 and is not read from the table key, so the two
                // have to be kept equal by hand.
                return AtomicBuilder.BuildPropertyElements<ArcCreationToolSettings>(data, 1);
            }

            private static readonly AtomicElementBuilderDictionary<ArcCreationToolSettings> Builders = new AtomicElementBuilderDictionary<ArcCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<ArcCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<ArcCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static ArcCreationToolSettings BuildObject(XElement element, Int32 version, Func<ArcCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Hands AtomicReader the version table, the element, the requested version and the
                // caller's error record.
                return AtomicReader.BuildObject<ArcCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static ArcCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<ArcCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<ArcCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<ArcCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                /// <summary>
                /// XName.Get with a bare local name gives a name in no namespace. XName instances
                /// are atomized, so equal names compare by reference.
                /// </summary>
                public static readonly XName IsAutomaticallyClosing = XName.Get("IsAutomaticallyClosing");
            }
        }
    }
}
