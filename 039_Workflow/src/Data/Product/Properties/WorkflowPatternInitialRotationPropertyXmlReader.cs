/*
 * Reads a WorkflowPatternInitialRotation from XML: BuildObject hands the element, the file's
 * format version and this version table to AtomicReader, which selects the build method, and the
 * supplied AtomicErrorRecord travels along to collect problems.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
    public static class WorkflowPatternInitialRotationPropertyXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<WorkflowPatternInitialRotation> Builders = new AtomicObjectBuilderDictionary<WorkflowPatternInitialRotation>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowPatternInitialRotation>> GetBuilders()
        {
            // Version 1 maps to Build0001; a reader for a newer format needs its own entry here,
            // in step with the builder's table.
            return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowPatternInitialRotation>>
            {
                { 1, Build0001 }
            };
        }

        public static WorkflowPatternInitialRotation BuildObject(XElement element, int version, WorkflowPatternInitialRotation defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowPatternInitialRotation>(Builders, element, version, errorRecord);
        }

        private static WorkflowPatternInitialRotation Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<WorkflowPatternInitialRotation>(element, 1, errorRecord);
        }
    }
}
