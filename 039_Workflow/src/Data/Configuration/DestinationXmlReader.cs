/*
 * Reads Destination objects from XML, mirroring DestinationXmlBuilder. The version number selects
 * a routine from the table, and version 1 fills the fields through AtomicReader. BuildList returns
 * one object per child element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class DestinationXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<Destination> Builders = new AtomicObjectBuilderDictionary<Destination>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<Destination>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<Destination>>()
            {
                {1, (element, errorRecord) => Build0001(element, errorRecord)},
            };
        }

        public static Destination BuildObject(XElement element, int version, Destination defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        public static List<Destination> BuildList(XElement element, int version, Func<List<Destination>> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Each child element becomes one Destination whatever its name, with the same version
            // and error record passed to each.
            return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
        }

        private static Destination Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<Destination>(element, 1, errorRecord);
        }
    }
}
