/*
 * Writes polar array tool settings to XML by version. BuildElement hands the requested version to
 * AtomicBuilder, which uses the method registered for it in Builders. The only registered version
 * is 1, which ConsolidatedSettings also declares for this child.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
        private static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }

        public static System.Xml.Linq.XElement BuildElement(System.Xml.Linq.XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Relies entirely on AtomicBuilder's version-1 property elements. A new format version
        /// needs its own method and its own entry in GetBuilders.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
