/*
 * Writes WorkflowMaterial objects to XML through AtomicBuilder, using a version table whose only
 * entry maps version 1 to Build0001.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
	public static class WorkflowMaterialXmlBuilder
	{
		public static readonly AtomicElementBuilderDictionary<WorkflowMaterial> Builders = new AtomicElementBuilderDictionary<WorkflowMaterial>(GetBuilders());
	
		public static XElement BuildElement(XName name, WorkflowMaterial data, int version)
		{
			return AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		public static XElement BuildList(XName name, IEnumerable<WorkflowMaterial> data, int version)
		{
			// Each child element is named after the item's runtime type, so a WorkflowMaterial is
			// written as WorkflowMaterial, and every item gets the same version; data and its
			// entries must be non-null.
			return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
		}


		private static Dictionary<int, AtomicElementBuilderMethod<WorkflowMaterial>> GetBuilders()
		{
			// A new format version needs its own entry here.
			return new Dictionary<int, AtomicElementBuilderMethod<WorkflowMaterial>> { { 1, Build0001 } };
		}

		private static IEnumerable<XElement> Build0001(WorkflowMaterial data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}
	}
}
