/*
 * Writes a MaterialIdTag to XML through a table of builder methods keyed by format version. Only
 * version 1 is registered, writing the tag's version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    internal class MaterialIdTagXmlBuilder
    {
        /// <summary>
        /// Public so FileTagXmlBuilder can dispatch straight through this table.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<MaterialIdTag> Builders = new AtomicElementBuilderDictionary<MaterialIdTag>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<MaterialIdTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicElementBuilderMethod<MaterialIdTag>> {{1, Build0001}};

            return builders;
        }

        public static XElement BuildElement(XName name, MaterialIdTag data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        static IEnumerable<XElement> Build0001(MaterialIdTag data)
        {
            // For this tag, the version-1 properties reduce to the enabled flag.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
