/*
 * Reads ColumnItem objects from XML, mirroring ColumnItemXmlBuilder. The version number selects a
 * table entry, and version 1 fills the fields through AtomicReader. ColumnConfiguration's column
 * list element uses BuildList to rebuild its items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ColumnItemXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ColumnItem> Builders = new AtomicObjectBuilderDictionary<ColumnItem>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<ColumnItem>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ColumnItem>>()
            {
                {1, (element, errorRecord) => Build0001(element, errorRecord)},
            };
        }

        public static ColumnItem BuildObject(XElement element, int version, ColumnItem defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        public static List<ColumnItem> BuildList(XElement element, int version, Func<List<ColumnItem>> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Each child element becomes one ColumnItem whatever its name, so the list keeps the
            // document's child order and count.
            return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
        }

        private static ColumnItem Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ColumnItem>(element, 1, errorRecord);
        }
    }
}
