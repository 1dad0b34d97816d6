/*
 * Writes ToolSettings to XML by looking up a builder for the requested format version and letting
 * AtomicBuilder produce the element.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using static Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        /// <summary>
        /// Maps format version 1 to Build0001; each further format needs its own entry here.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 }
            };
        }

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            // Version 1 output comes from AtomicBuilder.BuildPropertyElements over the settings
            // object.
            return BuildPropertyElements(data, 1);
        }
    }
}
