using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Maps each XML format version to the method that writes a WorkflowProductOrderId. A new
    /// format needs a new entry here.
    /// </summary>
    class WorkflowProductOrderIdXmlBuilder
    {
        /// <summary>
        /// Built once, when the type is first used. Lookups by version go through this dictionary.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<WorkflowProductOrderId> Builders = new AtomicElementBuilderDictionary<WorkflowProductOrderId>(GetBuilders());
        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowProductOrderId>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowProductOrderId>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a XML element of <see cref="WorkflowProductOrderId"/> type.
        /// </summary>
        /// <param name="name">The name of the element</param>
        /// <param name="data">The object to convert</param>
        /// <param name="version">The element version</param>
        /// <returns>A new XML element</returns>
        public static XElement BuildElement(XName name, WorkflowProductOrderId data, int version)
        {
            // The version picks the builder from Builders, so it must be a key there. Only 1 is
            // registered.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Writes the property's fields as version-1 child elements.
        /// </summary>
        static IEnumerable<XElement> Build0001(WorkflowProductOrderId data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
