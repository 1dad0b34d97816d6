/*
 * Writes a CuttingTool to XML through a table of builders keyed by version; version 1 is the only
 * entry, and it emits the tool's property elements for that version.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildElement")]
    public static class CuttingToolXmlBuilder
    {
        static CuttingToolXmlBuilder()
        { }

        #region Xml Builders
        private static Dictionary<int, AtomicElementBuilderMethod<CuttingTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<CuttingTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// The table, element name, tool and version go to AtomicBuilder.BuildElement, which picks
        /// the builder.
        /// </summary>
        public static XElement BuildElement(XName name, CuttingTool data, int version)
            => AtomicBuilder.BuildElement(Builders, name, data, version);

        private static IEnumerable<XElement> Build0001(CuttingTool data)
            => AtomicBuilder.BuildPropertyElements<CuttingTool>(data, 1);

        private static readonly AtomicElementBuilderDictionary<CuttingTool> Builders = new AtomicElementBuilderDictionary<CuttingTool>(GetBuilders());
        #endregion
    }
}
