/*
 * Writes ToolSettings to XML by format version. BuildElement passes the version to AtomicBuilder,
 * which looks up the builder registered for it in a dictionary. Version 1 is the only registered
 * entry, and it emits one element per property at version 1.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// A new format version needs its own entry here, next to its build method.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
