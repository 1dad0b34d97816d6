using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Reads a WorkflowMaterialIdProperty from XML by format version. Keep its entries matching
    /// those of WorkflowMaterialIdPropertyXmlBuilder.
    /// </summary>
    public static class WorkflowMaterialIdPropertyXmlReader
    {
        /// <summary>
        /// Static, so it is filled once before the first read.
        /// </summary>
        static readonly AtomicObjectBuilderDictionary<WorkflowMaterialIdProperty> Builders = new AtomicObjectBuilderDictionary<WorkflowMaterialIdProperty>(GetBuilders());
        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowMaterialIdProperty>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowMaterialIdProperty>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a <see cref="WorkflowMaterialIdProperty"/> type object from a XML element.
        /// </summary>
        /// <param name="element">A XML element</param>
        /// <param name="version">The version of the element</param>
        /// <param name="defaultValue">A default value if the object cannot be built from the XML element</param>
        /// <param name="errorRecord">An object to add error information to if the object cannot be built from the XML element </param>
        /// <returns>An object</returns>
        public static WorkflowMaterialIdProperty BuildObject(XElement element, int version, WorkflowMaterialIdProperty defaultValue, AtomicErrorRecord errorRecord)
        {
            // The reader is chosen from Builders by version. The defaultValue argument is not
            // passed on.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Reads the version-1 child elements into a new WorkflowMaterialIdProperty.
        /// </summary>
        static WorkflowMaterialIdProperty Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowMaterialIdProperty>(element, 1, errorRecord);
        }
    }
}
