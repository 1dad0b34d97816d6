/*
 * Turns ToolSettings into XML for a requested format version. BuildElement passes the version to
 * AtomicBuilder together with a version-to-method table. The table's single entry, version 1,
 * writes the settings' property elements for version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
            => new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
               {
                   {1, Build0001}
               };

        public static XElement BuildElement(XName xName, ToolSettings data, int version) =>
            AtomicBuilder.BuildElement(Builders, xName, data, version);

        private static IEnumerable<XElement> Build0001(ToolSettings data) =>
            AtomicBuilder.BuildPropertyElements(data, 1);
    }
}
