/*
 * Writes GerberOptions to XML by choosing a builder method by format version. Only version 1 is
 * registered, and it emits the options' property elements through AtomicBuilder.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Gbr
{
    public class GerberOptionsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<GerberOptions> Builders =
            new AtomicElementBuilderDictionary<GerberOptions>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<GerberOptions>> GetBuilders()
        {
            // Maps each format version to its builder method. A new format version needs a new
            // entry here.
            return new Dictionary<int, AtomicElementBuilderMethod<GerberOptions>>
            {
                {1, Build0001}
            };
        }

        public static XElement BuildElement(XName name, GerberOptions data, int version)
        {
            // Hands the version table, element name, data and requested version to AtomicBuilder.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(GerberOptions data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
