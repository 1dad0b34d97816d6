/*
 * Reads a WorkflowTextReplacementProperty from XML: BuildObject hands the element, its format
 * version and this version table to AtomicReader, which dispatches to the matching method, while
 * the error record collects problems.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
    public static class WorkflowTextReplacementPropertyXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<WorkflowTextReplacementProperty> Builders = new AtomicObjectBuilderDictionary<WorkflowTextReplacementProperty>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowTextReplacementProperty>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowTextReplacementProperty>>
            {
                { 1, Build0001 }
            };
        }

        public static WorkflowTextReplacementProperty BuildObject(XElement element, int version, WorkflowTextReplacementProperty defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowTextReplacementProperty>(Builders, element, version, errorRecord);
        }

        private static WorkflowTextReplacementProperty Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Version-1 reads go straight to AtomicReader's generic object reader for this type,
            // with version 1.
            return AtomicReader.BuildObject<WorkflowTextReplacementProperty>(element, 1, errorRecord);
        }
    }
}
