/*
 * Writes DxfLayerToolReference objects to XML and reads them back, with the schema version
 * recorded next to the data. ElementBuilder and ObjectBuilder each key a builder method by version
 * number, and version 1 is the only one. Both pass the work for each property to the shared
 * AtomicBuilder and AtomicReader. A list is written as one child element per item, named after the
 * item's runtime type, and read back by building every child element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Conversion.Dxf
{
	public static class DxfLayerToolReferenceXml
	{
		public static class Constants
		{
			public static readonly XName Version = XName.Get("Version");

			public static class V0001
			{
				public static readonly XName LayerName = XName.Get("LayerName");

				public static readonly XName ToolReference = XName.Get("ToolReference");
			}
		}

		public static class ElementBuilder
		{
			/// <summary>
			/// Built once from GetBuilders; ObjectBuilder keeps its own separate dictionary of
			/// version numbers.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<DxfLayerToolReference> Builders = new AtomicElementBuilderDictionary<DxfLayerToolReference>(GetBuilders());

			private static Dictionary<int, AtomicElementBuilderMethod<DxfLayerToolReference>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<DxfLayerToolReference>> { 
				{
					1,
					Build0001
				} };
			}

			public static XElement BuildElement(XName name, DxfLayerToolReference data, int version)
			{
				// An unknown version falls back to the last entry, which is version 1 since it is
				// the only one. The Version attribute records the key actually used.
				int key = (Builders.ContainsKey(version) ? version : Builders.Last().Key);
				XAttribute content = new XAttribute((XName)"Version", key);
				AtomicElementBuilderMethod<DxfLayerToolReference> value = Builders[key];
				return new XElement(name, content, value(data));
			}

			public static XElement BuildFromList(XName name, List<DxfLayerToolReference> data, int version)
			{
				// Every item is written with the same requested version.
				return new XElement(name, data.Select((DxfLayerToolReference p) => BuildElement((XName)p.GetType().Name, p, version)));
			}

			private static IEnumerable<XElement> Build0001(DxfLayerToolReference data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1);
			}
		}

		public static class ObjectBuilder
		{
			private static readonly AtomicObjectBuilderDictionary<DxfLayerToolReference> Builders = new AtomicObjectBuilderDictionary<DxfLayerToolReference>(GetBuilders());

			private static Dictionary<int, AtomicObjectBuilderMethod<DxfLayerToolReference>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<DxfLayerToolReference>> { 
				{
					1,
					Build0001
				} };
			}

			public static DxfLayerToolReference BuildObject(XElement element, int version, Func<DxfLayerToolReference> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// defaultValueFunction is not passed on; AtomicReader handles the version choice
				// and reports problems into errorRecord.
				return AtomicReader.BuildObject<DxfLayerToolReference>(Builders, element, version, errorRecord);
			}

			public static List<DxfLayerToolReference> BuildList(XElement element, int version, Func<List<DxfLayerToolReference>> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// Each child element becomes one object, in document order.
				return element.Elements().Select((XElement e) => BuildObject(e, version, (Func<DxfLayerToolReference>)null, errorRecord)).ToList();
			}

			private static DxfLayerToolReference Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<DxfLayerToolReference>(element, 1, errorRecord);
			}
		}
	}
}
