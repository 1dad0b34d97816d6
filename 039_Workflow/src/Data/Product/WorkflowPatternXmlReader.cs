/*
 * Rebuilds WorkflowPattern objects from XML; the public methods pick the version-1 builder, which
 * hands the element to AtomicReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
	public static class WorkflowPatternXmlReader
	{
		public static WorkflowPattern BuildObject(XElement element, int version, WorkflowPattern defaultValue, AtomicErrorRecord errorRecord)
		{
			// defaultValue is not read here, and BuildList passes null for it.
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<WorkflowPattern> BuildList(XElement element, int version, Func<List<WorkflowPattern>> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			// Returns one pattern per child element, in document order, without checking child
			// names; defaultValueFunction is not read.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static readonly AtomicObjectBuilderDictionary<WorkflowPattern> Builders = new AtomicObjectBuilderDictionary<WorkflowPattern>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowPattern>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowPattern>> { { 1, Build0001 } };
		}

		private static WorkflowPattern Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<WorkflowPattern>(element, 1, errorRecord);
		}
	}
}
