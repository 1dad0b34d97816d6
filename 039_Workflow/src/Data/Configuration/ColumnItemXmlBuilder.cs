/*
 * Writes ColumnItem objects to XML. Version 1 maps to Build0001, which emits one element per
 * AtomicElement property. ColumnConfiguration's column list element calls BuildList to write its
 * items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ColumnItemXmlBuilder
    {
        public static readonly AtomicElementBuilderDictionary<ColumnItem> Builders = new AtomicElementBuilderDictionary<ColumnItem>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<ColumnItem>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ColumnItem>>
            {
                {1, (data) => Build0001(data)},
            };
        }

        public static XElement BuildElement(XName name, ColumnItem data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, IEnumerable<ColumnItem> data, int version)
        {
            // Each item becomes a child named after its runtime type, for example "ColumnItem",
            // under the list element's name.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        private static IEnumerable<XElement> Build0001(ColumnItem data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
