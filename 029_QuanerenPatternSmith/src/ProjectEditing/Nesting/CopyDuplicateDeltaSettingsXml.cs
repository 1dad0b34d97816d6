/*
 * Converts CopyDuplicateDeltaSettings to and from XML elements through the shared atomic
 * serialization helpers. ElementBuilder and ObjectBuilder each hold a static table from version
 * number to method, and version 1 is the only registered entry. Calls pass that table and the
 * requested version to AtomicBuilder or AtomicReader, and the version 1 methods call the property
 * helpers with 1. Constants.V0001 names the two offset elements.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
    public static class CopyDuplicateDeltaSettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Created once from GetBuilders when the class is initialized; its single key, 1,
            /// points at Build0001.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<CopyDuplicateDeltaSettings> Builders =
                new AtomicElementBuilderDictionary<CopyDuplicateDeltaSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<CopyDuplicateDeltaSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<CopyDuplicateDeltaSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static XElement BuildElement(XName name, CopyDuplicateDeltaSettings data, int version)
            {
                // The caller's version is passed along with the table, and version 1 is the only
                // key the table holds.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(CopyDuplicateDeltaSettings data)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            /// <summary>
            /// The reading-side table mirrors the one in ElementBuilder, with the same single key
            /// 1.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<CopyDuplicateDeltaSettings> Builders =
                new AtomicObjectBuilderDictionary<CopyDuplicateDeltaSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<CopyDuplicateDeltaSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<CopyDuplicateDeltaSettings>>
                {
                    { 1, Build0001 },
                };
            }

            public static CopyDuplicateDeltaSettings BuildObject(XElement element, int version, Func<CopyDuplicateDeltaSettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                // Only the table, element, version and errorRecord reach AtomicReader, and
                // errorRecord defaults to null.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static CopyDuplicateDeltaSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<CopyDuplicateDeltaSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// DeltaX and DeltaY use the same local names, with no namespace, as the constants in
            /// PatternDuplicateDeltaSettingsXml.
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
