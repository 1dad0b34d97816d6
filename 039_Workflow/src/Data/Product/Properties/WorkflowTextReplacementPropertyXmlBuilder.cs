/*
 * Writes a WorkflowTextReplacementProperty to XML by format version, with BuildElement handing the
 * requested version and this version table to AtomicBuilder to choose the build method.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
    internal class WorkflowTextReplacementPropertyXmlBuilder
    {
        public static readonly AtomicElementBuilderDictionary<WorkflowTextReplacementProperty> Builders = new AtomicElementBuilderDictionary<WorkflowTextReplacementProperty>(GetBuilders());
        
        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowTextReplacementProperty>> GetBuilders()
        {
            // Version 1 is the only entry; the matching reader keeps the same table, so both
            // should gain a new version together.
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowTextReplacementProperty>>
            {
                { 1, Build0001 }
            };
        }

        public static XElement BuildElement(XName name, WorkflowTextReplacementProperty data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(WorkflowTextReplacementProperty data)
        {
            return AtomicBuilder.BuildPropertyElements<WorkflowTextReplacementProperty>(data, 1, null);
        }
    }
}
