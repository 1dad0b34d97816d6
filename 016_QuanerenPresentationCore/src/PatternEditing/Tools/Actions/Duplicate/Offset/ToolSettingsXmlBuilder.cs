/*
 * Serializes Offset tool settings to XML. One builder method is registered per format version, and
 * the version-keyed table goes to the shared AtomicBuilder, which runs the entry for the version
 * requested in BuildElement.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    public static class ToolSettingsXmlBuilder
    {
        #region Builders

        /// <summary>
        /// Built once, when the class is first used. A new format version needs an entry in
        /// GetBuilders and a matching BuildNNNN method.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
               {
                  { 1, Build0001 },
               };
        }

        #endregion

        #region Public Builder Methods

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            // Version 1 writes the settings' properties through the generic AtomicBuilder path,
            // passing null as the last argument.
            return AtomicBuilder.BuildPropertyElements(data, 1, null);
        }

        #endregion
    }
}
