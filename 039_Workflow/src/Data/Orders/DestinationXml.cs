/*
 * Writes Destination objects as XML and reads them back, with one format version, 1. Each side
 * keeps a version-to-method table. The write side's method emits the object's properties as
 * elements through AtomicBuilder, and the read side's method rebuilds the object from those
 * elements through AtomicReader. The list forms put one child element per destination under a
 * named parent and read each child back in turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class DestinationXmlBuilder
	{
		#region Builders

		/// <summary>
		/// Created from GetBuilders when the class first loads, and consulted by BuildElement for
		/// the requested version.
		/// </summary>
		public static readonly AtomicElementBuilderDictionary<Destination> Builders = new AtomicElementBuilderDictionary<Destination>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<Destination>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<Destination>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Builders

		#region Object build method

		public static XElement BuildElement(XName name, Destination data, int version)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		public static XElement BuildList(XName name, IEnumerable<Destination> data, int version)
		{
			// Child names are runtime type names, for example Destination for a plain Destination
			// instance.
			return new XElement(name,
			       		from p in data
			       		select BuildElement(p.GetType().Name, p, version));
		}

		private static IEnumerable<XElement> Build0001(Destination data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}

		#endregion Object build method
	}

	public static class DestinationXmlReader
	{
		#region Readers

		private static readonly AtomicObjectBuilderDictionary<Destination> Builders = new AtomicObjectBuilderDictionary<Destination>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<Destination>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<Destination>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Readers

		#region Object build method

		public static Destination BuildObject(XElement element,
			int version,
			Destination defaultValue,
			AtomicErrorRecord errorRecord)
		{
			// AtomicReader chooses the method in Builders that matches version and reports
			// failures into errorRecord.
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<Destination> BuildList(XElement element,
			int version,
			System.Func<List<Destination>> defaultValueFunction,
			AtomicErrorRecord errorRecord)
		{
			// All children are parsed, with no filter on their element names, into a list that
			// keeps their order.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static Destination Build0001(XElement element,
			AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<Destination>(element, 1, errorRecord);
		}

		#endregion Object build method
	}
}
