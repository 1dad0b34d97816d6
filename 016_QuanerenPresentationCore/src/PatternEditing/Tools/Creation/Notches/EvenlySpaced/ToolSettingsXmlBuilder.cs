/*
 * Turns ToolSettings into XML by format version. A table maps version 1 to a method that emits the
 * property elements, and BuildElement hands that table, the element name, the data and the
 * requested version to AtomicBuilder.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
    public static class ToolSettingsXmlBuilder
    {
        /// <summary>
        /// Built once, during static initialization, from GetBuilders. A new format version needs a
        /// key here plus a matching BuildNNNN method.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 } // Version 0001
            };
        }

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #region 0001

        private static IEnumerable<XElement> Build0001(ToolSettings data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1); // Version 0001
		}

        #endregion
    }
}
