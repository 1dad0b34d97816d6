/*
 * Writes the root Config element. Unlike the other builders it adds a Version attribute itself,
 * then appends the property elements that the chosen version routine produces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ConfigXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<Config> Builders = new AtomicElementBuilderDictionary<Config>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<Config>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<Config>>
            {
                {1, (data) => Build0001(data)},
            };
        }

        public static XElement BuildElement(XName name, Config data, int version)
        {
            // An unknown version falls back to the last table entry in enumeration order; with
            // only entry 1, asking for version 7 writes version 1.
            int routineVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;

            // The attribute records the routine version that is actually used, not the requested
            // one, so the written number always matches the content.
            XAttribute versionAttribute = new XAttribute(ConfigXmlConstants.Version, routineVersion);
            AtomicElementBuilderMethod<Config> routine = Builders[routineVersion];

            return new XElement(name, versionAttribute, routine(data));
        }

        private static IEnumerable<XElement> Build0001(Config data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
