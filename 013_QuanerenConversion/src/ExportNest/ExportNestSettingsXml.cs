/*
 * Converts ExportNestSettings to XML and back through the shared AtomicBuilder and AtomicReader,
 * with version 1 as the only registered format. Builder passes its version map, the element name,
 * the data and the requested version to AtomicBuilder.BuildElement. Reader passes its own map, the
 * element and the version to AtomicReader.BuildObject. The version-1 methods store and restore the
 * object property by property. The Constants names cover separate files, nest selection, gap,
 * material name in the file name, file index and whether the export dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Conversion.ExportNest
{
	public static class ExportNestSettingsXml
	{
		public static class Builder
		{
			private static readonly AtomicElementBuilderDictionary<ExportNestSettings> Builders = new AtomicElementBuilderDictionary<ExportNestSettings>(GetBuilders());

			private static Dictionary<int, AtomicElementBuilderMethod<ExportNestSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<ExportNestSettings>> { 
				{
					1,
					Build0001
				} };
			}

			public static XElement BuildElement(XName name, ExportNestSettings data, int version)
			{
				// Unlike the DXF builders, this class does not choose the version or add the
				// attribute itself; AtomicBuilder.BuildElement receives the whole map.
				return AtomicBuilder.BuildElement<ExportNestSettings>(Builders, name, data, version);
			}

			private static IEnumerable<XElement> Build0001(ExportNestSettings data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1);
			}
		}

		public class Reader
		{
			private static readonly AtomicObjectBuilderDictionary<ExportNestSettings> Builders = new AtomicObjectBuilderDictionary<ExportNestSettings>(GetBuilders());

			private static Dictionary<int, AtomicObjectBuilderMethod<ExportNestSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<ExportNestSettings>> { 
				{
					1,
					Build0001
				} };
			}

			public static ExportNestSettings BuildObject(XElement element, int version, Func<ExportNestSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// defaultValueFunction is not used.
				return AtomicReader.BuildObject<ExportNestSettings>(Builders, element, version, errorRecord);
			}

			private static ExportNestSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<ExportNestSettings>(element, 1, errorRecord);
			}
		}

		public static class Constants
		{
			public static class V0001
			{
				public static readonly XName SaveToSeparateFiles = XName.Get("SaveToSeparateFiles");

				public static readonly XName NestSelection = XName.Get("NestSelection");

				public static readonly XName NestGap = XName.Get("NestGap");

				public static readonly XName AddMaterialNameToFileName = XName.Get("AddMaterialNameToFileName");

				public static readonly XName ExportNestFileIndex = XName.Get("ExportNestFileIndex");

				public static readonly XName ShowExportOptionsDialog = XName.Get("ShowExportOptionsDialog");
			}
		}
	}
}
