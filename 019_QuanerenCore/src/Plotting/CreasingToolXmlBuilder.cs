using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Provides methods to serialize an instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/>
    /// to an <see cref="XElement"/>.
    /// </summary>
    [AtomicBuilderMethod(nameof(BuildElement))]
    public static class CreasingToolXmlBuilder
    {
        /// <summary>
        /// The keys are XML format versions. Supporting a new version needs a new entry here, and
        /// each key may appear only once.
        /// </summary>
        private static Dictionary<Int32, AtomicElementBuilderMethod<CreasingTool>> GetBuilders()
        {
            var builders = new Dictionary<Int32, AtomicElementBuilderMethod<CreasingTool>>();

            builders[1] = Build0001;

            return builders;
        }

        ///
        public static XElement BuildElement(XName name, CreasingTool data, Int32 version)
        {
            // Lookup by version goes through the Builders table built once from GetBuilders.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Converts an instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/> to XML version <c>0001</c>.
        /// </summary>
        /// <param name="data">
        /// The instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/> to convert to XML.
        /// </param>
        /// <returns>
        /// A collection of XML elements.
        /// </returns>
        private static IEnumerable<XElement> Build0001(CreasingTool data)
        {
            // Version 1 writes every registered property element of the tool.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        private static readonly AtomicElementBuilderDictionary<CreasingTool> Builders = new AtomicElementBuilderDictionary<CreasingTool>(GetBuilders());
    }
}
