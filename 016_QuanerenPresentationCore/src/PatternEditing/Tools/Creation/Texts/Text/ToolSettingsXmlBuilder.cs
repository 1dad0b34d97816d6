/*
 * Writes ToolSettings to XML by version. A static dictionary, created once at type initialization,
 * maps version numbers to element-building methods. BuildElement passes that dictionary, with the
 * requested name, data and version, to AtomicBuilder. Only version 1 is registered, and its method
 * emits the property elements for version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    public static class ToolSettingsXmlBuilder
    {
        #region Fields

        #region private members

        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        #endregion
        
        #endregion

        #region Methods

        #region private methods

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                {1, Build0001}
            };
        }
        #endregion
        #endregion
        #region public methods

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #region private methods

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            // The literal 1 must match the dictionary key, so that version 1 builds version 1
            // elements.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion
        #endregion
    }
}
