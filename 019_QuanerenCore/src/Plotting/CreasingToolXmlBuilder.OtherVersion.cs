/*
 * Writes a CreasingTool to XML by looking up the builder for the requested version; version 1 is
 * the only entry, and it emits the tool's property elements for version 1.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildElement")]
    public static class CreasingToolXmlBuilder
    {
        /// <summary>
        /// An explicit static constructor makes the runtime run the Builders initializer on the
        /// first use of the class.
        /// </summary>
        static CreasingToolXmlBuilder()
        {
        }

        #region Xml Builders
        private static Dictionary<int, AtomicElementBuilderMethod<CreasingTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<CreasingTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// The version selects the entry in Builders, which turns the tool into the named element.
        /// </summary>
        public static XElement BuildElement(XName name, CreasingTool data, int version)
            => Builders.BuildElement(name, data, version);

        private static IEnumerable<XElement> Build0001(CreasingTool data)
            => AtomicBuilder.BuildPropertyElements<CreasingTool>(data, 1);

        private static readonly AtomicElementBuilderDictionary<CreasingTool> Builders = new AtomicElementBuilderDictionary<CreasingTool>(GetBuilders()); 
        #endregion
    }
}
