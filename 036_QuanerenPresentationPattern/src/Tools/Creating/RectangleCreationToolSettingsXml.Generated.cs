/*
 * Maps RectangleCreationToolSettings to LINQ to XML elements and back by delegating to
 * AtomicBuilder and AtomicReader. ElementBuilder and ObjectBuilder each own a private static table
 * from version number to builder method, built once at class initialization with a single
 * version-1 entry. BuildElement and BuildObject forward that table with the requested version, and
 * the version-1 methods pass 1 directly to the helpers. Constants.V0001 lists four element names.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class RectangleCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<RectangleCreationToolSettings>> GetBuilders()
            {
                // Add in the collection initializer throws on a repeated key. Because this runs
                // inside the Builders initializer, that failure would leave ElementBuilder
                // unusable.
                return new Dictionary<Int32, AtomicElementBuilderMethod<RectangleCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, RectangleCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<RectangleCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(RectangleCreationToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements<RectangleCreationToolSettings>(data, 1);
            }

            /// <summary>
            /// The field initializer runs during static initialization, before the first call to
            /// BuildElement, so its position after the methods does not matter.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<RectangleCreationToolSettings> Builders = new AtomicElementBuilderDictionary<RectangleCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<RectangleCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<RectangleCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static RectangleCreationToolSettings BuildObject(XElement element, Int32 version, Func<RectangleCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<RectangleCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static RectangleCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Hands the fixed version 1 to the overload without a table, together with the
                // incoming error record.
                return AtomicReader.BuildObject<RectangleCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<RectangleCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<RectangleCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                /// <summary>
                /// All four are names with no namespace. XName equality compares references, and
                /// that works because XName.Get returns one atomized instance per name.
                /// </summary>
                public static readonly XName Width = XName.Get("Width");
                public static readonly XName Height = XName.Get("Height");
                public static readonly XName Rotation = XName.Get("Rotation");
                public static readonly XName IsCreatingLineElements = XName.Get("IsCreatingLineElements");
            }
        }
    }
}
