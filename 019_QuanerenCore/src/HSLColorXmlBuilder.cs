/*
 * Writes an HSLColor to XML by looking up the builder registered for the requested format version;
 * version 1 emits one element per property through the generic property writer.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
	public static class HSLColorXmlBuilder
	{
		private static readonly AtomicElementBuilderDictionary<HSLColor> Builders =
			new AtomicElementBuilderDictionary<HSLColor>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<HSLColor>> GetBuilders()
		{
			// Supporting a new version means adding its number and builder here.
			return new Dictionary<int, AtomicElementBuilderMethod<HSLColor>>
			{
				{ 1, Build0001 },
			};
		}

		public static XElement BuildElement(XName name, HSLColor data, int version)
		{
			return AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		private static IEnumerable<XElement> Build0001(HSLColor data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}
	}
}
