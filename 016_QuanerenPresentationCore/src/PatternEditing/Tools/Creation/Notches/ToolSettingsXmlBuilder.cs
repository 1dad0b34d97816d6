/*
 * Turns a ToolSettings object into XML, choosing the writer by format version. GetBuilders maps
 * version 1 to Build0001, and BuildElement hands that table, the element name, the data and the
 * requested version to AtomicBuilder.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
    public static class ToolSettingsXmlBuilder
    {
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
            => new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };

        /// <summary>
        /// Built once, when the type is first used; supporting another version means adding a key
        /// and a method in GetBuilders.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders
            = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        public static XElement BuildElement(XName name, ToolSettings data, int version)
            => AtomicBuilder.BuildElement(Builders, name, data, version);

        private static IEnumerable<XElement> Build0001(ToolSettings data)
            => AtomicBuilder.BuildPropertyElements(data, 1, null);
    }
}
