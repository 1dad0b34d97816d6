/*
 * Converts AlignParallelToolSettings to XElement form and back, with ElementBuilder for writing
 * and ObjectBuilder for reading. Each side keeps a static table keyed by format version whose only
 * entry, version 1, forwards to the property-level helpers in AtomicBuilder or AtomicReader.
 * BuildElement and BuildObject pass that table and the caller's version to the shared helpers, so
 * the code here only declares which layouts exist. Constants holds the XName values under V0001,
 * the same number as that version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public static class AlignParallelToolSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Version 1 is the only key, so a new layout needs its own method registered here and
            /// a matching one in ObjectBuilder's table.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<AlignParallelToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<AlignParallelToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, AlignParallelToolSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }
            private static IEnumerable<XElement> Build0001(AlignParallelToolSettings data)
            {
                // The literal 1 must stay in step with the key this method is registered under in
                // GetBuilders.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            /// <summary>
            /// Filled once, when ElementBuilder is first touched, from the dictionary GetBuilders
            /// returns.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<AlignParallelToolSettings> Builders = new AtomicElementBuilderDictionary<AlignParallelToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<AlignParallelToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<AlignParallelToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static AlignParallelToolSettings BuildObject(XElement element, int version, Func<AlignParallelToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static AlignParallelToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the version-1 layout; the 1 here must match this method's key in the table
                // above.
                return AtomicReader.BuildObject<AlignParallelToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<AlignParallelToolSettings> Builders = new AtomicObjectBuilderDictionary<AlignParallelToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName IsRotatingBackgroundPhoto = XName.Get("IsRotatingBackgroundPhoto");
            }
        }
    }
}
