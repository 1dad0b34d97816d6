/*
 * Writes the OffsetTrim ToolSettings to XML by format version. BuildElement passes a
 * version-to-method table to AtomicBuilder, which picks the method for the requested version. Only
 * version 1 is registered, and it emits the object's version-1 property elements.
 */
using System.Collections.Generic;
using Quaneren.Core.Serialization;

using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    public static class ToolSettingsXmlBuilder
    {
        #region Builder

        /// <summary>
        /// Built once when the class is first used; supporting a new format version means adding an
        /// entry in GetBuilders.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },

            };
        }

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            // Writes the object's properties as the version-1 element set.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion
    }
}
