/*
 * Writes Move ToolSettings to XML. BuildElement looks up the builder for the requested format
 * version in a table that holds only version 1, and that builder emits the object's property
 * elements through AtomicBuilder.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
{
    public static class ToolSettingsXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        /// <summary>
        /// Supporting another format version means adding a numbered entry here that points to its
        /// own builder method.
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
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
