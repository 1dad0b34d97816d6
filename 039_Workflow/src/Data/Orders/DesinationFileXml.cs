/*
 * Converts DestinationFile objects to XML elements and back, using one registered format version,
 * 1. When writing, the requested version picks a method from Builders, and AtomicBuilder uses it
 * to emit the object's properties as child elements. When reading, AtomicReader rebuilds the
 * object from an element in the same way. The list methods wrap items in a parent element or read
 * one item from each child of a parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class DestinationFileXmlBuilder
	{
		#region Builders

		/// <summary>
		/// Filled once, when the class is first used; the version given to BuildElement is looked
		/// up here, and 1 is the only key.
		/// </summary>
		public static readonly AtomicElementBuilderDictionary<DestinationFile> Builders = new AtomicElementBuilderDictionary<DestinationFile>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<DestinationFile>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<DestinationFile>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Builders

		#region Object build method

		public static XElement BuildElement(XName name, DestinationFile data, int version)
		{
			return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		public static XElement BuildList(XName name, IEnumerable<DestinationFile> data, int version)
		{
			// Each child is named after the item's runtime type, so a subclass instance gets its
			// own element name; a null item fails at GetType.
			return new XElement(name,
			       	from p in data
			       	select BuildElement(p.GetType().Name, p, version));
		}

		private static IEnumerable<XElement> Build0001(DestinationFile data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}

		#endregion Object build method
	}

	public static class DestinationFileXmlReader
	{
		#region Readers

		private static readonly AtomicObjectBuilderDictionary<DestinationFile> Builders = new AtomicObjectBuilderDictionary<DestinationFile>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<DestinationFile>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<DestinationFile>>
			{
				{ 1, Build0001 }
			};
		}

		#endregion Readers

		#region Object build method

		public static DestinationFile BuildObject(XElement element,
			int version,
			DestinationFile defaultValue,
			AtomicErrorRecord errorRecord)
		{
			// Picks the version's reader from Builders and passes errorRecord along so that
			// AtomicReader can record problems.
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static List<DestinationFile> BuildList(XElement element,
			int version,
			System.Func<List<DestinationFile>> defaultValueFunction,
			AtomicErrorRecord errorRecord)
		{
			// Reads each child element, whatever its name, at the same version, and keeps them in
			// document order.
			return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
		}

		private static DestinationFile Build0001(XElement element,
			AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<DestinationFile>(element, 1, errorRecord);
		}

		#endregion Object build method
	}
}
