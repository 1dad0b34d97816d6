/*
 * Converts GridColorPresetSettings to and from versioned XML elements. ElementBuilder writes each
 * preset with a Version attribute naming the format it used, and picks the writer from a table
 * keyed by version. ObjectBuilder reads elements back through AtomicReader using its own
 * version-keyed table. Both tables hold only format 1, which hands the per-property work to
 * AtomicBuilder and AtomicReader. A list is written as one child per preset and read back by
 * converting every child element.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.Data
{
    public static class GridColorPresetSettingsXml
    {
        public static class Constants
        {
            /// <summary>
            /// Attribute name that carries the format version on each preset element written by
            /// BuildElement.
            /// </summary>
            public static readonly XName Version = "Version";

            /// <summary>
            /// Element names for the preset's properties in format 1.
            /// </summary>
            public static class V0001
            {
                public static readonly XName Name = "Name";
                public static readonly XName LineColor = "LineColor";
                public static readonly XName OriginColor = "OriginColor";
                public static readonly XName LabelColor = "LabelColor";
                public static readonly XName AlternateLabelColor = "AlternateLabelColor";
                public static readonly XName Flags = "Flags";
            }
        }

        public static class ElementBuilder
        {
            #region Builder Initialization

            /// <summary>
            /// Version-keyed writer table, built once when the type is initialized from
            /// GetBuilders.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<GridColorPresetSettings> Builders =
                new AtomicElementBuilderDictionary<GridColorPresetSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<GridColorPresetSettings>> GetBuilders() =>
                new Dictionary<int, AtomicElementBuilderMethod<GridColorPresetSettings>>()
                {
                    [1] = Build0001,
                };

            #endregion /Builder Initialization

            #region Element Builders

            public static XElement BuildElement(XName name, GridColorPresetSettings data, int version)
            {
                // An unknown version falls back to the last entry the table enumerates; with only
                // format 1 registered, a request for version 5 writes version 1.
                var v = Builders.ContainsKey(version) ?
                    version :
                    Builders.Last().Key;
                // The attribute records the version actually used rather than the one requested,
                // so a reader selects the matching format.
                var versionAttribute = new XAttribute(Constants.Version, v);
                var builder = Builders[v];
                return new XElement(name, versionAttribute, builder(data));
            }

            /// <summary>
            /// Each preset becomes a child element named after its runtime type, written with the
            /// same version fallback; an empty list gives an element with no children.
            /// </summary>
            public static XElement BuildFromList(XName name, List<GridColorPresetSettings> data, int version) =>
                new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));

            #endregion /Element Builders

            #region Object Builders

            /// <summary>
            /// Format 1 writes one element per property through AtomicBuilder, tagged with version
            /// 1.
            /// </summary>
            private static IEnumerable<XElement> Build0001(GridColorPresetSettings data) =>
                AtomicBuilder.BuildPropertyElements(data, 1);

            #endregion /Object Builders
        }

        public static class ObjectBuilder
        {
            #region Builder Initialization

            private static readonly AtomicObjectBuilderDictionary<GridColorPresetSettings> Builders =
                new AtomicObjectBuilderDictionary<GridColorPresetSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<GridColorPresetSettings>> GetBuilders() =>
                new Dictionary<int, AtomicObjectBuilderMethod<GridColorPresetSettings>>()
                {
                    [1] = Build0001,
                };

            #endregion /Builder Initialization

            #region Element Reader

            /// <summary>
            /// AtomicReader selects the reader from Builders by version and records any problems in
            /// errorRecord.
            /// </summary>
            public static GridColorPresetSettings BuildObject(
                XElement element,
                int version,
                Func<GridColorPresetSettings> defaultValueFunction,
                AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject(Builders, element, version, errorRecord);

            /// <summary>
            /// Reads every child element as a preset, in document order, using the same version and
            /// error record for each.
            /// </summary>
            public static List<GridColorPresetSettings> BuildList(
                XElement element,
                int version,
                Func<List<GridColorPresetSettings>> defaultValueFunction,
                AtomicErrorRecord errorRecord) =>
                new List<GridColorPresetSettings>(
                    element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));

            #endregion /Element Reader

            #region Object Builders

            /// <summary>
            /// Format 1 reader: the property values come from AtomicReader's generic per-property
            /// reading at version 1.
            /// </summary>
            private static GridColorPresetSettings Build0001(XElement element, AtomicErrorRecord errorRecord) =>
                AtomicReader.BuildObject<GridColorPresetSettings>(element, 1, errorRecord);

            #endregion /Object Builders
        }
    }
}
