/*
 * Serializes DestinationProduct to XML and reads it back, with version 1 as the only registered
 * format. Writing and reading each look up a per-version method in their own Builders table and
 * pass it to AtomicBuilder or AtomicReader. Those methods turn the object's properties into child
 * elements, and the same elements back into properties. A list is a parent element with one child
 * per product, and each child is handled the same way as a single product.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class DestinationProductXmlBuilder
	{
		#region Builders

		/// <summary>
		/// Initialised once, from GetBuilders; it maps the version number passed to BuildElement
		/// onto Build0001.
		/// </summary>
		public static readonly AtomicElementBuilderDictionary<DestinationProduct> Builders = new AtomicElementBuilderDictionary<DestinationProduct>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<DestinationProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<DestinationProduct>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Builders

		#region Object build method

		public static XElement BuildElement(XName name, DestinationProduct data, int version)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		public static XElement BuildList(XName name, IEnumerable<DestinationProduct> data, int version)
		{
			// The element name comes from p.GetType().Name rather than from the declared type, so
			// a derived product writes under its own class name.
			return new XElement(name,
			       	from p in data
			       	select BuildElement(p.GetType().Name, p, version));
		}

		private static IEnumerable<XElement> Build0001(DestinationProduct data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}

		#endregion Object build method
	}

	public static class DestinationProductXmlReader
	{
		#region Readers

		private static readonly AtomicObjectBuilderDictionary<DestinationProduct> Builders = new AtomicObjectBuilderDictionary<DestinationProduct>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<DestinationProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<DestinationProduct>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Readers

		#region Object build method

		public static DestinationProduct BuildObject(XElement element,
			int version,
			DestinationProduct defaultValue,
			AtomicErrorRecord errorRecord)
		{
			// The version argument picks the entry from the private reader table, which knows
			// version 1 only.
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<DestinationProduct> BuildList(XElement element,
			int version,
			System.Func<List<DestinationProduct>> defaultValueFunction,
			AtomicErrorRecord errorRecord)
		{
			// Every child element of the parent becomes one product, in order, all read at the
			// version given.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static DestinationProduct Build0001(XElement element,
			AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<DestinationProduct>(element, 1, errorRecord);
		}

		#endregion Object build method
	}
}
