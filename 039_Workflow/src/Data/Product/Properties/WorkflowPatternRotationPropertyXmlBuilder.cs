using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Maps each XML format version to the method that writes a WorkflowPatternRotationProperty. A
    /// new format needs a new entry here.
    /// </summary>
    class WorkflowPatternRotationPropertyXmlBuilder
    {
        /// <summary>
        /// Built once, when the type is first used.
        /// </summary>
        public static readonly AtomicElementBuilderDictionary<WorkflowPatternRotationProperty> Builders = new AtomicElementBuilderDictionary<WorkflowPatternRotationProperty>(GetBuilders());
        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowPatternRotationProperty>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowPatternRotationProperty>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a XML element of <see cref="WorkflowPatternRotationProperty"/> type.
        /// </summary>
        /// <param name="name">The name of the element</param>
        /// <param name="data">The object to convert</param>
        /// <param name="version">The element version</param>
        /// <returns>A new XML element</returns>
        public static XElement BuildElement(XName name, WorkflowPatternRotationProperty data, int version)
        {
            // The version picks the builder from Builders and must be registered there. Only 1 is.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Writes the rotation property's fields as version-1 child elements.
        /// </summary>
        static IEnumerable<XElement> Build0001(WorkflowPatternRotationProperty data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
