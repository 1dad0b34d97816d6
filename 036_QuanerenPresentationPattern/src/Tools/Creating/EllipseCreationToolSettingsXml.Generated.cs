/*
 * Writes EllipseCreationToolSettings to XML and reads it back by delegating to AtomicBuilder and
 * AtomicReader. Each direction keeps a private static version table that is filled once with a
 * single entry for version 1. The public method forwards that table and the requested version,
 * while the version-1 method calls the helper with 1 written out. No element-name constants are
 * declared here.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class EllipseCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<EllipseCreationToolSettings>> GetBuilders()
            {
                // Each call builds a new Dictionary, but GetBuilders runs only from the Builders
                // initializer, so each class ends up with a single table.
                return new Dictionary<Int32, AtomicElementBuilderMethod<EllipseCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, EllipseCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<EllipseCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(EllipseCreationToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements<EllipseCreationToolSettings>(data, 1);
            }

            /// <summary>
            /// Wraps the plain dictionary in the AtomicElementBuilderDictionary type, which is the
            /// type AtomicBuilder.BuildElement receives.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<EllipseCreationToolSettings> Builders = new AtomicElementBuilderDictionary<EllipseCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<EllipseCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<EllipseCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static EllipseCreationToolSettings BuildObject(XElement element, Int32 version, Func<EllipseCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<EllipseCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static EllipseCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Calls the same helper name as BuildObject, but this overload takes the element
                // and a literal version instead of the table.
                return AtomicReader.BuildObject<EllipseCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<EllipseCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<EllipseCreationToolSettings>(GetBuilders());
        }
    }
}
