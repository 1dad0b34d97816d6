/*
 * Writes ToolSettings to XML: BuildElement looks up a builder by format version, and only version
 * 1 is registered. That builder emits the settings' property elements for version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit;

public static class ToolSettingsXmlBuilder
{
    private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new(GetBuilders());

    private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
    {
        // A new format version needs its own entry here, alongside a matching reader entry.
        Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> builders = new()
        {
            { 1, Build0001 }
        };

        return builders;
    }

    public static XElement BuildElement(XName name, ToolSettings data, int version)
    {
        return AtomicBuilder.BuildElement<ToolSettings>(Builders, name, data, version);
    }

    private static IEnumerable<XElement> Build0001(ToolSettings data)
    {
        return AtomicBuilder.BuildPropertyElements<ToolSettings>(data, 1);
    }
}
