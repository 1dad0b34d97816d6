/*
 * Reads an HSLColor from XML by dispatching on the stored format version to a registered reader;
 * version 1 rebuilds the object through the generic property reader.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
	public static class HSLColorXmlReader
	{
		private static readonly AtomicObjectBuilderDictionary<HSLColor> Builders =
			new AtomicObjectBuilderDictionary<HSLColor>(GetBuilders());

		private static Dictionary<int, AtomicObjectBuilderMethod<HSLColor>> GetBuilders()
		{
			// Keys are format version numbers; only version 1 has a reader.
			return new Dictionary<int, AtomicObjectBuilderMethod<HSLColor>>
			{
				{ 1, Build0001 },
			};
		}

		public static HSLColor BuildObject(XElement element, int version, Func<HSLColor> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		private static HSLColor Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject<HSLColor>(element, 1, errorRecord);
		}
	}
}
