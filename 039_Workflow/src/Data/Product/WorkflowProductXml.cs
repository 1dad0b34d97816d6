/*
 * Holds the XML names for a workflow product, together with its writer and reader. Root is
 * "Product" and CurrentVersion is 1. The writer stamps a Version attribute on the product element
 * and fills it with version-1 property elements from AtomicBuilder. The reader sends the requested
 * version to its version-1 method, which hands the element to AtomicReader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
	public static class WorkflowProductXmlConstants
	{
		public static readonly XName Root = XName.Get("Product");
		public static readonly int CurrentVersion = 1;
		public static readonly XName Version = XName.Get("Version");

		/// <summary>
		/// Names under V0001 belong to format version 1.
		/// </summary>
		public static class V0001
		{
			public static readonly XName Id = XName.Get("Id");
			public static readonly XName Name = XName.Get("Name");
			public static readonly XName ProductType = XName.Get("ProductType");
			public static readonly XName ColumnConfigurationName = XName.Get("ColumnConfigurationName");
			public static readonly XName Tags = XName.Get("Tags");
			public static readonly XName Properties = XName.Get("Properties");
			public static readonly XName Materials = XName.Get("Materials");
		}
	}

	public static class WorkflowProductXmlBuilder
	{
		/// <summary>
		/// Unlike the other builders in this folder, this table is private, so callers go through
		/// BuildElement.
		/// </summary>
		private static readonly AtomicElementBuilderDictionary<WorkflowProduct> Builders = new AtomicElementBuilderDictionary<WorkflowProduct>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<WorkflowProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<WorkflowProduct>> { { 1, Build0001 } };
		}

		public static XElement BuildElement(XName name, WorkflowProduct data, int version)
		{
			// An unknown version falls back to the last key in the table. For example, if version
			// 5 is asked for, no entry matches, so version 1 is used and Version="1" is written;
			// the attribute records the builder actually used.
			var builderVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
			var versionAttribute = new XAttribute(WorkflowProductXmlConstants.Version, builderVersion);
			var builder = Builders[builderVersion];
			// The Version attribute comes before the property elements produced by the chosen
			// method.
			return new XElement(name, versionAttribute, builder(data));
		}

		private static IEnumerable<XElement> Build0001(WorkflowProduct data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}
	}

	public static class WorkflowProductXmlReader
	{
		private static readonly AtomicObjectBuilderDictionary<WorkflowProduct> Builders = new AtomicObjectBuilderDictionary<WorkflowProduct>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<WorkflowProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<WorkflowProduct>> { { 1, Build0001 } };
		}

		/// <summary>
		/// Takes no default value, unlike the other readers' BuildObject methods.
		/// </summary>
		public static WorkflowProduct BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		private static WorkflowProduct Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<WorkflowProduct>(element, 1, errorRecord);
		}
	}

}
