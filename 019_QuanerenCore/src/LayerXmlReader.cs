/*
 * Reads a Layer from XML by dispatching on the stored format version to a registered reader,
 * mirroring LayerXmlBuilder; version 1 rebuilds it through the generic property reader.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
	public static class LayerXmlReader
	{
		private static readonly AtomicObjectBuilderDictionary<Layer> Builders =
			new AtomicObjectBuilderDictionary<Layer>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<Layer>> GetBuilders()
		{
			// Keys are format version numbers; version 1 is the only one handled.
			return new Dictionary<int, AtomicObjectBuilderMethod<Layer>>
			{
				{ 1, Build0001 },
			};
		}

		public static Layer BuildObject(XElement element, int version, Func<Layer> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		private static Layer Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<Layer>(element, 1, errorRecord);
		}
	}
}
