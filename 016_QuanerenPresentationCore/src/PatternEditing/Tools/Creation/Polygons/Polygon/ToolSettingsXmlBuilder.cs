/*
 * Turns polygon tool settings into an XML element by passing the requested version to a shared
 * builder, which looks that version up in a version-keyed table. Only version 1 is registered, and
 * its builder writes the settings' properties as version-1 elements.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon
{
    public static class ToolSettingsXmlBuilder
    {

        #region Public Methods

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #endregion Public Methods

        #region Private Methods

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Built once, when the class is first used, from the table that GetBuilders returns.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
        #endregion Private Fields

    }
}
