using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Maps each XML format version to the method that reads a WorkflowProductOrderId back. The
    /// entries must stay in step with WorkflowProductOrderIdXmlBuilder.
    /// </summary>
    public static class WorkflowProductOrderIdXmlReader
    {
        /// <summary>
        /// Static, so it is filled once per application domain, before first use.
        /// </summary>
        static readonly AtomicObjectBuilderDictionary<WorkflowProductOrderId> Builders = new AtomicObjectBuilderDictionary<WorkflowProductOrderId>(GetBuilders());
        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowProductOrderId>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowProductOrderId>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a <see cref="WorkflowProductOrderId"/> type object from a XML element.
        /// </summary>
        /// <param name="element">A XML element</param>
        /// <param name="version">The version of the element</param>
        /// <param name="defaultValue">A default value if the object cannot be built from the XML element</param>
        /// <param name="errorRecord">An object to add error information to if the object cannot be built from the XML element </param>
        /// <returns>An object</returns>
        public static WorkflowProductOrderId BuildObject(XElement element, int version, WorkflowProductOrderId defaultValue, AtomicErrorRecord errorRecord)
        {
            // The reader for the given version comes from Builders. The defaultValue argument is
            // not passed on.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Reads the version-1 child elements into a new WorkflowProductOrderId.
        /// </summary>
        static WorkflowProductOrderId Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowProductOrderId>(element, 1, errorRecord);
        }
    }
}
