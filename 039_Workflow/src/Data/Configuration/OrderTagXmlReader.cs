/*
 * Reads an OrderTag from XML by picking a reader method by format version. Version 1 is the sole
 * entry and rebuilds the tag from its version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class OrderTagXmlReader
    {
        static readonly AtomicObjectBuilderDictionary<OrderTag> Builders = new AtomicObjectBuilderDictionary<OrderTag>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<OrderTag>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<OrderTag>> {{1, Build0001}};
        }

        public static OrderTag BuildObject(XElement element, int version, OrderTag defaultValue, AtomicErrorRecord errorRecord)
        {
            // defaultValue is not forwarded; only the table, element, version and error record
            // reach AtomicReader.BuildObject.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        static OrderTag Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // FileTagXmlReader reaches this when the element is named OrderTag.
            return AtomicReader.BuildObject<OrderTag>(element, 1, errorRecord);
        }
    }
}
