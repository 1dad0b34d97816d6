/*
 * Writes a Layer to XML through the builder registered for the requested format version; version 1
 * emits its property elements through the generic writer.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
	public static class LayerXmlBuilder
	{
		private static readonly AtomicElementBuilderDictionary<Layer> Builders =
			new AtomicElementBuilderDictionary<Layer>(GetBuilders());

		private static Dictionary<int, AtomicElementBuilderMethod<Layer>> GetBuilders()
		{
			// Maps each format version number to its builder; only version 1 is registered.
			return new Dictionary<int, AtomicElementBuilderMethod<Layer>>
			{
				{ 1, Build0001 },
			};
		}

		public static XElement BuildElement(XName name, Layer data, int version)
		{
			return AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		private static IEnumerable<XElement> Build0001(Layer data)
		{
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}
	}
}
