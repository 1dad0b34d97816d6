/*
 * Writes WorkflowProductQuantity as XML: BuildElement looks up the requested version in Builders,
 * and AtomicBuilder calls Build0001, which emits the quantity's properties as version 1 child
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
	internal class WorkflowProductQuantityXmlBuilder
	{
		#region Builders

		/// <summary>
		/// Public because WorkflowPropertyXmlBuilder reads this table directly when it writes a
		/// quantity found in a property list.
		/// </summary>
		public static readonly Quaneren.Core.Serialization.AtomicElementBuilderDictionary<WorkflowProductQuantity> Builders = new Quaneren.Core.Serialization.AtomicElementBuilderDictionary<WorkflowProductQuantity>(GetBuilders());

		private static Dictionary<int, Quaneren.Core.Serialization.AtomicElementBuilderMethod<WorkflowProductQuantity>> GetBuilders()
		{
			return new Dictionary<int, Quaneren.Core.Serialization.AtomicElementBuilderMethod<WorkflowProductQuantity>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Builders

		#region Object build method

		/// <summary>
		/// Registered only for version 1.
		/// </summary>
		public static XElement BuildElement(XName name, WorkflowProductQuantity data, int version)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		private static IEnumerable<XElement> Build0001(WorkflowProductQuantity data)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
		}

		#endregion Object build method
	}
}
