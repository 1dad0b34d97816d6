/*
 * Writes ToolSettings to XML by format version. GetBuilders maps each version to a builder method,
 * and only version 1 is registered. BuildElement passes the table, element name, data and
 * requested version to AtomicBuilder.BuildElement, which selects the builder. Build0001 produces
 * the version 1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale
{
    public static class ToolSettingsXmlBuilder
    {
        #region Builders

        /// <summary>
        /// Built once from GetBuilders when the class is first used.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                [1] = Build0001,
            };
        }

        #endregion
        #region BuildElement

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #endregion
        #region Version 1

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion
    }
}
