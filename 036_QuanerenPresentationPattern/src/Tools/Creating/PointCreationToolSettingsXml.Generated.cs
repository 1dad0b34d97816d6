/*
 * Converts PointCreationToolSettings to and from XElement form through the shared Atomic
 * serialization helpers. ElementBuilder and ObjectBuilder each keep a static version table that is
 * created once, when the class is first used, and holds only version 1. Their public methods
 * forward the table and the requested version. The registered version-1 methods call the helpers
 * with the version fixed at 1. Constants.V0001 holds three element names.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class PointCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<PointCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicElementBuilderMethod<PointCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, PointCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<PointCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(PointCreationToolSettings data)
            {
                // This literal 1 is separate from the table key 1 that this method is registered
                // under, so changing one without the other breaks their pairing.
                return AtomicBuilder.BuildPropertyElements<PointCreationToolSettings>(data, 1);
            }

            private static readonly AtomicElementBuilderDictionary<PointCreationToolSettings> Builders = new AtomicElementBuilderDictionary<PointCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<PointCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<PointCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static PointCreationToolSettings BuildObject(XElement element, Int32 version, Func<PointCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Passes the caller's error record straight to AtomicReader, along with the table
                // and the version.
                return AtomicReader.BuildObject<PointCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static PointCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<PointCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<PointCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<PointCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                /// <summary>
                /// These are plain local names with no namespace. XName.Get atomizes them, so the
                /// same text anywhere gives the same XName instance.
                /// </summary>
                public static readonly XName Designator = XName.Get("Designator");
                public static readonly XName Radius = XName.Get("Radius");
                /// <summary>
                /// Holds the same instance as the Rotation field in
                /// RectangleCreationToolSettingsXml, because both are created from the same text.
                /// </summary>
                public static readonly XName Rotation = XName.Get("Rotation");
            }
        }
    }
}
