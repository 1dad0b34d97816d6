/*
 * Reads a Config object from XML through the serialization library. The given version selects a
 * routine, and version 1 fills the properties through AtomicReader.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public static class ConfigXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<Config> Builders = new AtomicObjectBuilderDictionary<Config>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<Config>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<Config>>()
            {
                {1, (element, errorRecord) => Build0001(element, errorRecord)},
            };
        }

        /// <summary>
        /// The caller supplies the version, and it must match a table entry for the read to use
        /// Build0001.
        /// </summary>
        public static Config BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static Config Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<Config>(element, 1, errorRecord);
        }
    }
}
