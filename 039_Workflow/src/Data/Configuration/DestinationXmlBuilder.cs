/*
 * Writes Destination objects to XML. Version 1 maps to Build0001, which emits one element per
 * AtomicElement property. BuildList puts the items under a single list element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class DestinationXmlBuilder
    {
        public static readonly AtomicElementBuilderDictionary<Destination> Builders = new AtomicElementBuilderDictionary<Destination>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<Destination>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<Destination>>
            {
                {1, (data) => Build0001(data)},
            };
        }

        public static XElement BuildElement(XName name, Destination data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, IEnumerable<Destination> data, int version)
        {
            // Each child is named after the item's runtime type name, for example "Destination".
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        private static IEnumerable<XElement> Build0001(Destination data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
