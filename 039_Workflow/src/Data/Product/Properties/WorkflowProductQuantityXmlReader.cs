/*
 * Rebuilds WorkflowProductQuantity from XML. BuildObject hands the requested version and the
 * private Builders table to AtomicReader, which runs Build0001 for version 1 to fill the object's
 * properties from child elements. WorkflowPropertyXmlReader calls this when a child element is
 * named WorkflowProductQuantity.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
	public static class WorkflowProductQuantityXmlReader
	{
		#region Readers

		private static readonly Quaneren.Core.Serialization.AtomicObjectBuilderDictionary<WorkflowProductQuantity> Builders = new Quaneren.Core.Serialization.AtomicObjectBuilderDictionary<WorkflowProductQuantity>(GetBuilders());

		private static Dictionary<int, Quaneren.Core.Serialization.AtomicObjectBuilderMethod<WorkflowProductQuantity>> GetBuilders()
		{
			return new Dictionary<int, Quaneren.Core.Serialization.AtomicObjectBuilderMethod<WorkflowProductQuantity>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Readers

		#region Object build method

		public static WorkflowProductQuantity BuildObject(XElement element,
			int version,
			WorkflowProductQuantity defaultValue,
			Quaneren.Core.Serialization.AtomicErrorRecord errorRecord)
		{
			// The table has an entry for version 1 only, and any read problems go into
			// errorRecord.
			return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		private static WorkflowProductQuantity Build0001(XElement element,
			Quaneren.Core.Serialization.AtomicErrorRecord errorRecord)
		{
			// Reads the element's children as the quantity's properties under the version 1
			// layout.
			return Quaneren.Core.Serialization.AtomicReader.BuildObject<WorkflowProductQuantity>(element, 1, errorRecord);
		}

		#endregion Object build method
	}
}
