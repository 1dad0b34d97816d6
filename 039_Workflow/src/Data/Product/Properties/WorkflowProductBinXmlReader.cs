using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Reads a WorkflowProductBin from XML by format version. It pairs with
    /// WorkflowProductBinXmlBuilder.
    /// </summary>
    public static class WorkflowProductBinXmlReader
    {
        /// <summary>
        /// Static and created once per application domain.
        /// </summary>
        static readonly AtomicObjectBuilderDictionary<WorkflowProductBin> Builders = new AtomicObjectBuilderDictionary<WorkflowProductBin>(GetBuilders());
        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowProductBin>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowProductBin>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a <see cref="WorkflowProductBin"/> type object from a XML element.
        /// </summary>
        /// <param name="element">A XML element</param>
        /// <param name="version">The version of the element</param>
        /// <param name="defaultValue">A default value if the object cannot be built from the XML element</param>
        /// <param name="errorRecord">An object to add error information to if the object cannot be built from the XML element </param>
        /// <returns>An object</returns>
        public static WorkflowProductBin BuildObject(XElement element, int version, WorkflowProductBin defaultValue, AtomicErrorRecord errorRecord)
        {
            // The reader is picked from Builders by version. The defaultValue argument is not
            // passed on.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Reads the version-1 child elements into a new WorkflowProductBin.
        /// </summary>
        static WorkflowProductBin Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowProductBin>(element, 1, errorRecord);
        }
    }
}
