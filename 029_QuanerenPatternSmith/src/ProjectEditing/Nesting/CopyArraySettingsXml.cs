using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
    /// <summary>
    /// Reads and writes CopyArraySettings (rows, columns, spacing and mirroring) as XML, with one
    /// builder per format version in each direction.
    /// </summary>
    public static class CopyArraySettingsXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Built once, when the class is first used, and shared by all writes.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<CopyArraySettings> Builders =
                new AtomicElementBuilderDictionary<CopyArraySettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<CopyArraySettings>> GetBuilders()
            {
                // Keys are format versions. The reader table below must list the same keys, or a
                // file written in one version cannot be read back.
                return new Dictionary<int, AtomicElementBuilderMethod<CopyArraySettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// The version must be a key in the table. Readers need the same number later to read
            /// the element back.
            /// </summary>
            public static XElement BuildElement(XName name, CopyArraySettings data, int version)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(CopyArraySettings data)
            {
                // The 1 passed here must equal this method's key, so a version 2 writer needs its
                // own method.
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            /// <summary>
            /// Built once, when the class is first used, and shared by all reads.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<CopyArraySettings> Builders =
                new AtomicObjectBuilderDictionary<CopyArraySettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<CopyArraySettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<CopyArraySettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// Pass the version the element was saved with, because the version, not the element,
            /// picks the builder. errorRecord may be omitted.
            /// </summary>
            public static CopyArraySettings BuildObject(XElement element, int version, Func<CopyArraySettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static CopyArraySettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the version 1 layout. The literal 1 must match the key above.
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<CopyArraySettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// Element names for version 1. Saved files carry these names, so a rename leaves
            /// existing files under the old one. A changed layout belongs in a new version class.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The name used by the Rows value
                /// </summary>
                public static readonly XName Rows = XName.Get("Rows");

                /// <summary>
                /// The name used by the Columns value
                /// </summary>
                public static readonly XName Columns = XName.Get("Columns");

                /// <summary>
                /// The name used by the UseInterCopySpacing value
                /// </summary>
                public static readonly XName UseInterCopySpacing = XName.Get("UseInterCopySpacing");

                /// <summary>
                /// The name used by the CopySpacing value
                /// </summary>
                public static readonly XName CopySpacing = XName.Get("CopySpacing");

                /// <summary>
                /// The name used by the MirrorRows value
                /// </summary>
                public static readonly XName MirrorRows = XName.Get("MirrorRows");

                /// <summary>
                /// The name used by the MirrorColumns value
                /// </summary>
                public static readonly XName MirrorColumns = XName.Get("MirrorColumns");

                /// <summary>
                /// The name used by the RowMirrorDirection value
                /// </summary>
                public static readonly XName RowMirrorDirection = XName.Get("RowMirrorDirection");

                /// <summary>
                /// The name used by the ColumnMirrorDirection value
                /// </summary>
                public static readonly XName ColumnMirrorDirection = XName.Get("ColumnMirrorDirection");

                /// <summary>
                /// The name used by the FillTable value
                /// </summary>
                public static readonly XName FillTable = XName.Get("FillTable");

                /// <summary>
                /// The name used by the NestleCopies value
                /// </summary>
                public static readonly XName NestleCopies = XName.Get("NestleCopies");
            }
        }
    }
}
