/*
 * Writes ColumnConfiguration objects to XML. A version-keyed table maps version 1 to Build0001,
 * which emits one element per property from the class's AtomicElement definitions. BuildList wraps
 * one child per item under the given name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ColumnConfigurationXmlBuilder
    {
        public static readonly AtomicElementBuilderDictionary<ColumnConfiguration> Builders = new AtomicElementBuilderDictionary<ColumnConfiguration>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<ColumnConfiguration>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ColumnConfiguration>>
            {
                {1, (data) => Build0001(data)},
            };
        }

        public static XElement BuildElement(XName name, ColumnConfiguration data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, IEnumerable<ColumnConfiguration> data, int version)
        {
            // Each child is named after the item's runtime type name, so a plain instance is
            // written as a "ColumnConfiguration" element.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        private static IEnumerable<XElement> Build0001(ColumnConfiguration data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
