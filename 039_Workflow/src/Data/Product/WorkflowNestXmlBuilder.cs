/*
 * Serializes WorkflowNest objects to XML through a table that maps each format version number to a
 * builder method. Only version 1 is registered, and its builder emits the property elements for
 * that version through AtomicBuilder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
    public static class WorkflowNestXmlBuilder
    {
        public static readonly AtomicElementBuilderDictionary<WorkflowNest> Builders = new AtomicElementBuilderDictionary<WorkflowNest>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<WorkflowNest>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<WorkflowNest>>
            {
                { 1, Build0001 },
            };
        }

        public static XElement BuildElement(XName name, WorkflowNest data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, IEnumerable<WorkflowNest> data, int version)
        {
            // Each child element is named after the item's runtime type, so a plain WorkflowNest
            // is written as <WorkflowNest>, and the whole list is wrapped in one element called
            // name.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        private static IEnumerable<XElement> Build0001(WorkflowNest data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
