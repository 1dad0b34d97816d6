/*
 * Writes Arc Offset ToolSettings to XML. A dictionary keyed by format version maps each version to
 * a builder method, and BuildElement hands that dictionary to AtomicBuilder together with the
 * requested version. Only version 1 is registered; it emits the settings' property elements for
 * format 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset {
    public static class ToolSettingsXmlBuilder {
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders() {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001}
            };
        }

        public static XElement BuildElement(XName name, ToolSettings data, int version) {
            return AtomicBuilder.BuildElement<ToolSettings>(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data) {
            // ToolSettings
            return AtomicBuilder.BuildPropertyElements<ToolSettings>(data, 1, null);
        }

        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders
            = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
    }
}
