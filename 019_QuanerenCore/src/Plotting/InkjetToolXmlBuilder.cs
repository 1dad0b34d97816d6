/*
 * Writes an InkjetTool to XML through a table of builders keyed by version; version 1 is the only
 * entry, and it emits the tool's property elements for that version.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildElement")]
    public static class InkjetToolXmlBuilder
    {
        /// <summary>
        /// An explicit static constructor makes the runtime run the Builders initializer on the
        /// first use of the class.
        /// </summary>
        static InkjetToolXmlBuilder()
        { }

        #region Xml Builders
        private static Dictionary<int, AtomicElementBuilderMethod<InkjetTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<InkjetTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// AtomicBuilder.BuildElement chooses the builder for the given version from Builders.
        /// </summary>
        public static XElement BuildElement(XName name, InkjetTool data, int version)
            => AtomicBuilder.BuildElement(Builders, name, data, version);

        private static IEnumerable<XElement> Build0001(InkjetTool data)
            => AtomicBuilder.BuildPropertyElements<InkjetTool>(data, 1);

        private static readonly AtomicElementBuilderDictionary<InkjetTool> Builders = new AtomicElementBuilderDictionary<InkjetTool>(GetBuilders());
        #endregion
    }
}
