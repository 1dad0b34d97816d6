/*
 * Reads ColumnConfiguration objects back from XML, mirroring ColumnConfigurationXmlBuilder. The
 * version number picks an entry in the table, and version 1 runs Build0001, which fills the
 * properties through AtomicReader. BuildList turns each child element into one object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ColumnConfigurationXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ColumnConfiguration> Builders = new AtomicObjectBuilderDictionary<ColumnConfiguration>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<ColumnConfiguration>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ColumnConfiguration>>()
            {
                {1, (element, errorRecord) => Build0001(element, errorRecord)},
            };
        }

        public static ColumnConfiguration BuildObject(XElement element, int version, ColumnConfiguration defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        public static List<ColumnConfiguration> BuildList(XElement element, int version, Func<List<ColumnConfiguration>> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Each child element becomes one object whatever its name, and all children share the
            // same error record and version.
            return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
        }

        private static ColumnConfiguration Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ColumnConfiguration>(element, 1, errorRecord);
        }
    }
}
