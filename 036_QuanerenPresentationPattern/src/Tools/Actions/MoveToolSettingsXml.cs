/*
 * Writes a MoveToolSettings object to an XElement and reads it back, with each direction choosing
 * a builder method from a table keyed by format version. ElementBuilder hands its table, the
 * element name, the object and the requested version to AtomicBuilder.BuildElement. ObjectBuilder
 * hands its table, the element, the version and an error record to AtomicReader.BuildObject. Each
 * table is filled once, by its static field initializer, and both register only version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public static class MoveToolSettingsXml
    {
        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// XName.Get returns atomized names, so these compare by reference with any XName
                /// that has the same local name and no namespace.
                /// </summary>
                public static readonly XName OffsetX = XName.Get("OffsetX");
                public static readonly XName OffsetY = XName.Get("OffsetY");
                public static readonly XName IsMovingBackgroundPhoto = XName.Get("IsMovingBackgroundPhoto");
            }
        }

        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<MoveToolSettings>> GetBuilders()
            {
                // Pairs version 1 with Build0001. Any added version needs the same key in
                // ObjectBuilder's table, with a method of its own.
                return new Dictionary<int, AtomicElementBuilderMethod<MoveToolSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicElementBuilderDictionary<MoveToolSettings> Builders = new AtomicElementBuilderDictionary<MoveToolSettings>(GetBuilders());

            public static XElement BuildElement(XName name, MoveToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(MoveToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<MoveToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<MoveToolSettings>>()
                {
                    { 1, Build0001 },
                };
            }

            private static readonly AtomicObjectBuilderDictionary<MoveToolSettings> Builders = new AtomicObjectBuilderDictionary<MoveToolSettings>(GetBuilders());

            public static MoveToolSettings BuildObject(XElement element, int version, System.Func<MoveToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static MoveToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // The literal 1 ties this method's layout to its key in GetBuilders.
                return AtomicReader.BuildObject<MoveToolSettings>(element, version: 1, record: errorRecord);
            }
        }
    }
}
