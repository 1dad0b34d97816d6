/*
 * Writes a DrillTool to XML through a table of builders keyed by version; version 1 is the only
 * entry, and it emits the tool's property elements for that version.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildElement")]
    public static class DrillToolXmlBuilder
    {
        #region Xml Builders
        private static Dictionary<int, AtomicElementBuilderMethod<DrillTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<DrillTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// AtomicBuilder.BuildElement chooses the builder for the given version from Builders.
        /// </summary>
        public static XElement BuildElement(XName name, DrillTool data, int version)
             => AtomicBuilder.BuildElement(Builders, name, data, version);

        private static IEnumerable<XElement> Build0001(DrillTool data)
            => AtomicBuilder.BuildPropertyElements<DrillTool>(data, 1);

        private static readonly AtomicElementBuilderDictionary<DrillTool> Builders = new AtomicElementBuilderDictionary<DrillTool>(GetBuilders());
        #endregion
    }
}
