/*
 * Writes rotate ToolSettings to XML through a map from format version to builder method. Only
 * version 1 is registered, and it emits the property elements that AtomicBuilder produces for that
 * version. The map is built once, when the static field is initialised. A new format needs its own
 * BuildNNNN method and an entry in GetBuilders.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    public static class ToolSettingsXmlBuilder
    {
        // get a map of all temporary builders
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            // Keys are format version numbers; Add throws if the same version is registered twice.
            Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> builders = new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>();

            builders.Add(1, Build0001);

            return builders;
        }
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
        
        // Build an XElement from the object
        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            // Hands the version-keyed map and the requested version to AtomicBuilder, which builds
            // the element.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        // build version 1
        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
