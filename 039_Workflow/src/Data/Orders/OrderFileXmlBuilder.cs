/*
 * Writes OrderFile objects to XML under format version 1: BuildElement looks up the version in
 * Builders, and AtomicBuilder emits the object's properties as child elements through Build0001.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderFileXmlBuilder
	{
		#region Builders

		/// <summary>
		/// The version passed to BuildElement is looked up in this table, which is built once and
		/// has only the entry for version 1.
		/// </summary>
		public static readonly AtomicElementBuilderDictionary<OrderFile> Builders = new AtomicElementBuilderDictionary<OrderFile>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<OrderFile>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<OrderFile>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Builders

		#region Object build method

		public static XElement BuildElement(XName name, OrderFile data, int version)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		public static XElement BuildList(XName name, IEnumerable<OrderFile> data, int version)
		{
			// Puts one child under the parent for each order file, named after that item's runtime
			// type.
			return new XElement(name,
			       	from p in data
			       	select BuildElement(p.GetType().Name, p, version));
		}

		private static IEnumerable<XElement> Build0001(OrderFile data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}

		#endregion Object build method
	}
}
