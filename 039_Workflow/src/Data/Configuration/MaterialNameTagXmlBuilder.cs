/*
 * Writes a MaterialNameTag to XML by looking up a builder method by format version. Version 1
 * alone is registered, and it produces the tag's version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    internal class MaterialNameTagXmlBuilder
    {
        /// <summary>
        /// Public so FileTagXmlBuilder can dispatch straight through this table.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<MaterialNameTag> Builders = new AtomicElementBuilderDictionary<MaterialNameTag>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<MaterialNameTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicElementBuilderMethod<MaterialNameTag>> {{1, Build0001}};

            return builders;
        }

        public static XElement BuildElement(XName name, MaterialNameTag data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        static IEnumerable<XElement> Build0001(MaterialNameTag data)
        {
            // For this tag, the version-1 properties reduce to the enabled flag.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
