/*
 * Turns ToolSettings into XML by version. A table maps each version number to a builder method,
 * and BuildElement passes that table, the element name, the settings and the requested version to
 * AtomicBuilder. Only version 1 is registered.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    public static class ToolSettingsXmlBuilder
    {
        /// <summary>
        /// Filled once from GetBuilders when the class is first used; supporting a new version
        /// means adding an entry there.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        #region Static block
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }
        #endregion

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #region V0001
        /// <summary>
        /// Returns the property elements that AtomicBuilder builds for version 1 of the settings.
        /// </summary>
        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        #endregion
    }
}
