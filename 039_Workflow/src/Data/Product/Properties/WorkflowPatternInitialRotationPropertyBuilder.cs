/*
 * Writes a WorkflowPatternInitialRotation to XML by format version: BuildElement hands the
 * requested version and this version table to AtomicBuilder, which picks the matching build
 * method.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
    internal class WorkflowPatternInitialRotationPropertyBuilder
    {
        public static readonly AtomicElementBuilderDictionary<WorkflowPatternInitialRotation> Builders = new AtomicElementBuilderDictionary<WorkflowPatternInitialRotation>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowPatternInitialRotation>> GetBuilders()
        {
            // Only version 1 is registered, so a new format needs both a new BuildNNNN method and
            // an entry here.
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowPatternInitialRotation>>
            {
                { 1, Build0001 }
            };
        }

        public static XElement BuildElement(XName name, WorkflowPatternInitialRotation data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(WorkflowPatternInitialRotation data)
        {
            return AtomicBuilder.BuildPropertyElements<WorkflowPatternInitialRotation>(data, 1, null);
        }
    }
}
