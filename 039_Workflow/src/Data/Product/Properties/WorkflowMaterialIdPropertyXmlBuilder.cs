using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Maps each XML format version to the method that writes a WorkflowMaterialIdProperty. Add an
    /// entry for each new format.
    /// </summary>
    class WorkflowMaterialIdPropertyXmlBuilder
    {
        /// <summary>
        /// Created once, on the first use of the type.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<WorkflowMaterialIdProperty> Builders = new AtomicElementBuilderDictionary<WorkflowMaterialIdProperty>(GetBuilders());
        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowMaterialIdProperty>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowMaterialIdProperty>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a XML element of <see cref="WorkflowMaterialIdProperty"/> type.
        /// </summary>
        /// <param name="name">The name of the element</param>
        /// <param name="data">The object to convert</param>
        /// <param name="version">The element version</param>
        /// <returns>A new XML element</returns>
        public static XElement BuildElement(XName name, WorkflowMaterialIdProperty data, int version)
        {
            // The version must be a key in Builders. Only version 1 is registered here.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Writes the material identifier's fields as version-1 child elements.
        /// </summary>
        static IEnumerable<XElement> Build0001(WorkflowMaterialIdProperty data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
