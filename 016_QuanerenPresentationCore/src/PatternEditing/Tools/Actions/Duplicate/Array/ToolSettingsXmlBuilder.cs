using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    // NOTE: This is a generated file. You should not modify it.
    public static class ToolSettingsXmlBuilder
    {
        /// <summary>
        /// Gets the atomic element builders.
        /// </summary>
        private static AtomicElementBuilderDictionary<ToolSettings> Builders { get; } = new AtomicElementBuilderDictionary<ToolSettings>
        (
            GetBuilders()
        );

        /// <summary>
        /// Gets the atomic element builders for all versions.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            // Each key is an XML settings version mapped to the method that writes that version.
            return new System.Collections.Generic.Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>()
            {
                { 1, Build0001 },
            };
        }

        /// <summary>
        /// Builds the element.
        /// </summary>
        public static XElement BuildElement(XName name, ToolSettings data, int version = 0)
        {
            // A version of zero is passed through unchanged to the shared builder.
            return AtomicBuilder.BuildElement
            (
                Builders,
                name,
                data,
                version
            );
        }

        /// <summary>
        /// Builds the elements for version 1.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<XElement> Build0001(ToolSettings data)
        {
            // The elements are produced from the version 1 entries declared on ToolSettings in
            // this namespace.
            return AtomicBuilder.BuildPropertyElements<ToolSettings>(data, 1, null);
        }
    }
}
