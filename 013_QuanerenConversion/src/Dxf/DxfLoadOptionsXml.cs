/*
 * Writes DxfLoadOptions to an XML element and reads it back, tagging the element with the schema
 * version used. ElementBuilder picks a writer by version, adds a Version attribute and lets
 * AtomicBuilder emit one element per property. ObjectBuilder passes the element and its version to
 * AtomicReader together with its map of readers, where version 1 is the only entry. The Constants
 * names list what version 1 stores: units, text conversion, nests with copies, reading mode, box
 * perimeter, blocks as patterns, left-to-right cut lines, sew and internal lines, AAMA import,
 * default point size and dialog display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Conversion.Dxf
{
	public static class DxfLoadOptionsXml
	{
		public static class Constants
		{
			public static readonly XName Version = XName.Get("Version");

			public static class V0001
			{
				public static readonly XName Units = XName.Get("Units");

				public static readonly XName ConvertTextElementOption = XName.Get("ConvertTextElementOption");

				public static readonly XName IsCreatingNestWithCopies = XName.Get("IsCreatingNestWithCopies");

				public static readonly XName ReadingMode = XName.Get("ReadingMode");

				public static readonly XName IsBoxPerimeter = XName.Get("IsBoxPerimeter");

				public static readonly XName IsBlocksAsPatterns = XName.Get("IsBlocksAsPatterns");

				public static readonly XName IsForcingCutLinesLeftToRight = XName.Get("IsForcingCutLinesLeftToRight");

				public static readonly XName SewLines = XName.Get("SewLines");

				public static readonly XName InternalLines = XName.Get("InternalLines");

				public static readonly XName ShowImportOptionsDialog = XName.Get("ShowImportOptionsDialog");

				public static readonly XName ImportDxfAsAama = XName.Get("ImportDxfAsAama");

				public static readonly XName DefaultPointSize = XName.Get("DefaultPointSize");
			}
		}

		public static class ElementBuilder
		{
			private static readonly AtomicElementBuilderDictionary<DxfLoadOptions> Builders = new AtomicElementBuilderDictionary<DxfLoadOptions>(GetBuilders());

			private static Dictionary<int, AtomicElementBuilderMethod<DxfLoadOptions>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<DxfLoadOptions>> { 
				{
					1,
					Build0001
				} };
			}

			public static XElement BuildElement(XName name, DxfLoadOptions data, int version)
			{
				// A version not in Builders, for example 2 while only 1 exists, is written with
				// the last entry. That key goes into the Version attribute, so the attribute
				// always names the format actually written.
				int key = (Builders.ContainsKey(version) ? version : Builders.Last().Key);
				XAttribute content = new XAttribute((XName)"Version", key);
				AtomicElementBuilderMethod<DxfLoadOptions> value = Builders[key];
				return new XElement(name, content, value(data));
			}

			private static IEnumerable<XElement> Build0001(DxfLoadOptions data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1);
			}
		}

		public static class ObjectBuilder
		{
			private static readonly AtomicObjectBuilderDictionary<DxfLoadOptions> Builders = new AtomicObjectBuilderDictionary<DxfLoadOptions>(GetBuilders());

			private static Dictionary<int, AtomicObjectBuilderMethod<DxfLoadOptions>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<DxfLoadOptions>> { 
				{
					1,
					Build0001
				} };
			}

			public static DxfLoadOptions BuildObject(XElement element, int version, Func<DxfLoadOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// defaultValueFunction is not used here; failures are reported through
				// errorRecord.
				return AtomicReader.BuildObject<DxfLoadOptions>(Builders, element, version, errorRecord);
			}

			private static DxfLoadOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<DxfLoadOptions>(element, 1, errorRecord);
			}
		}
	}
}
