/*
 * Serializes ToolSettings to XML through a version table. BuildElement passes the version-keyed
 * builder dictionary to AtomicBuilder, which picks the method for the requested version. Version 1
 * maps to Build0001, which writes the settings' property elements at version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders() => new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> { { 1, Build0001 } };

        public static XElement BuildElement(XName name, ToolSettings data, int version) => AtomicBuilder.BuildElement(Builders, name, data, version);

        private static IEnumerable<XElement> Build0001(ToolSettings data) => AtomicBuilder.BuildPropertyElements(data, 1);
    }
}
