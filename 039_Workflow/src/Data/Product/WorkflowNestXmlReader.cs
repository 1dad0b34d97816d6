/*
 * Turns XML elements into WorkflowNest objects by sending the requested version through a table
 * that holds only version 1, which hands the element to AtomicReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
	public static class WorkflowNestXmlReader
	{
		/// <summary>
		/// Neither defaultValue here nor defaultValueFunction in BuildList is read.
		/// </summary>
		public static WorkflowNest BuildObject(XElement element, int version, WorkflowNest defaultValue, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<WorkflowNest> BuildList(XElement element, int version, Func<List<WorkflowNest>> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			// Children are taken in document order, their element names are not checked, and each
			// is built with a null default.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static readonly AtomicObjectBuilderDictionary<WorkflowNest> Builders = new AtomicObjectBuilderDictionary<WorkflowNest>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowNest>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowNest>> { { 1, Build0001 } };
		}

		private static WorkflowNest Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<WorkflowNest>(element, 1, errorRecord);
		}
	}
}
