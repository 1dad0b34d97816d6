/*
 * Turns a DateTag into XML by looking up a builder method for the requested format version. Only
 * version 1 is registered, and it writes the tag's version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    internal class DateTagXmlBuilder
    {
        /// <summary>
        /// Public so FileTagXmlBuilder can dispatch straight through this table without calling
        /// BuildElement.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<DateTag> Builders = new AtomicElementBuilderDictionary<DateTag>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<DateTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicElementBuilderMethod<DateTag>> {{1, Build0001}};

            return builders;
        }

        public static XElement BuildElement(XName name, DateTag data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Emits the child elements for every version-1 property of the tag.
        /// </summary>
        static IEnumerable<XElement> Build0001(DateTag data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
