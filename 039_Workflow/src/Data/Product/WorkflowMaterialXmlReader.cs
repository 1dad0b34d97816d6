/*
 * Reads WorkflowMaterial objects back from XML by looking up the requested version in a table
 * whose only entry, version 1, hands the element to AtomicReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
	public static class WorkflowMaterialXmlReader
	{
		/// <summary>
		/// defaultValue is not consulted; the parameter keeps the same shape as the other readers'
		/// BuildObject methods.
		/// </summary>
		public static WorkflowMaterial BuildObject(XElement element, int version, WorkflowMaterial defaultValue, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<WorkflowMaterial> BuildList(XElement element, int version, Func<List<WorkflowMaterial>> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			// Reads every child element whatever its name, so an empty element yields an empty
			// list; defaultValueFunction is not used, and each item gets a null default.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static readonly AtomicObjectBuilderDictionary<WorkflowMaterial> Builders = new AtomicObjectBuilderDictionary<WorkflowMaterial>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowMaterial>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowMaterial>> { { 1, Build0001 } };
		}

		private static WorkflowMaterial Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<WorkflowMaterial>(element, 1, errorRecord);
		}
	}
}
