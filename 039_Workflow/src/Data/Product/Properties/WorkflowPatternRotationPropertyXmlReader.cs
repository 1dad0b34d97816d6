using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// Reads a WorkflowPatternRotationProperty from XML by format version. It pairs with
    /// WorkflowPatternRotationPropertyXmlBuilder.
    /// </summary>
    public static class WorkflowPatternRotationPropertyXmlReader
    {
        /// <summary>
        /// Static, so it is created once per application domain.
        /// </summary>
        static readonly AtomicObjectBuilderDictionary<WorkflowPatternRotationProperty> Builders = new AtomicObjectBuilderDictionary<WorkflowPatternRotationProperty>(GetBuilders());
        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowPatternRotationProperty>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowPatternRotationProperty>>
            {
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Builds a <see cref="WorkflowPatternRotationProperty"/> type object from a XML element.
        /// </summary>
        /// <param name="element">A XML element</param>
        /// <param name="version">The version of the element</param>
        /// <param name="defaultValue">A default value if the object cannot be built from the XML element</param>
        /// <param name="errorRecord">An object to add error information to if the object cannot be built from the XML element </param>
        /// <returns>An object</returns>
        public static WorkflowPatternRotationProperty BuildObject(XElement element, int version, WorkflowPatternRotationProperty defaultValue, AtomicErrorRecord errorRecord)
        {
            // The reader for the version comes from Builders. The defaultValue argument is not
            // passed on.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Reads the version-1 child elements into a new WorkflowPatternRotationProperty.
        /// </summary>
        static WorkflowPatternRotationProperty Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowPatternRotationProperty>(element, 1, errorRecord);
        }
    }
}
