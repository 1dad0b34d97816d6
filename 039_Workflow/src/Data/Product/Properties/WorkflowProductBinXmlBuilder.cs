using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Maps each XML format version to the method that writes a WorkflowProductBin.
    /// </summary>
    public static class WorkflowProductBinXmlBuilder
    {
        /// <summary>
        /// Built once on first use. Entries are keyed by format version.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<WorkflowProductBin> Builders = new AtomicElementBuilderDictionary<WorkflowProductBin>(GetBuilders());
        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowProductBin>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowProductBin>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a XML element of <see cref="WorkflowProductBin"/> type.
        /// </summary>
        /// <param name="name">The name of the element</param>
        /// <param name="data">The object to convert</param>
        /// <param name="version">The element version</param>
        /// <returns>A new XML element</returns>
        public static XElement BuildElement(XName name, WorkflowProductBin data, int version)
        {
            // The version selects the builder, so it must be registered in Builders. At present
            // only 1 is.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Writes the bin's fields as version-1 child elements.
        /// </summary>
        static IEnumerable<XElement> Build0001(WorkflowProductBin data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
