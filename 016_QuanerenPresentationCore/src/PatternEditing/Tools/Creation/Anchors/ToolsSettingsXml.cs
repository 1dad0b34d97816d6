/*
 * Connects ToolSettings to version 1 of its XML form: the V0001 names are the element names that
 * the AtomicElement descriptors in ToolSettings refer to. The reader and the builder each map a
 * version number to a per-version method, held in a dictionary wrapped by the Atomic serialization
 * types. BuildObject and BuildElement pass the requested version to that dictionary. Version 1
 * reads and writes through the framework's generic per-property paths, so a new format version
 * needs a method and a dictionary entry on both sides.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	internal class ToolSettingsXmlConstants
	{
		/// <summary>
		/// Names for format version 1, each used by one AtomicElement in ToolSettings; renaming one
		/// changes the element name written to and expected in the XML.
		/// </summary>
		public static class V0001
		{
			public static readonly XName AnchorEntity = XName.Get("AnchorEntity");
			public static readonly XName AnchorEntityUpdate = XName.Get("AnchorEntityUpdate");
			public static readonly XName Tool = XName.Get("Tool");
			public static readonly XName ToolUpdate = XName.Get("ToolUpdate");
            public static readonly XName Length = XName.Get("Length");
            public static readonly XName LengthUpdate = XName.Get("LengthUpdate");
            public static readonly XName Radius = XName.Get("Radius");
            public static readonly XName RadiusUpdate = XName.Get("RadiusUpdate");
            public static readonly XName DistanceFromStart = XName.Get("DistanceFromStart");
            public static readonly XName DistanceFromStartUpdate = XName.Get("DistanceFromStartUpdate");
            public static readonly XName DistanceFromEnd = XName.Get("DistanceFromEnd");
            public static readonly XName DistanceFromEndUpdate = XName.Get("DistanceFromEndUpdate");
            public static readonly XName Count = XName.Get("Count");
            public static readonly XName CountUpdate = XName.Get("CountUpdate");
		}
	}

	public static class ToolSettingsXmlReader
	{
		private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
			{
				{1, Build0001}
			};
		}

		/// <summary>
		/// Built once from GetBuilders when the type is initialized.
		/// </summary>
		private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders
			= new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

		/// <summary>
		/// Chooses the Builders entry by version and records problems in errorRecord.
		/// </summary>
		public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			// Version 1 is read by the framework's generic object reader for ToolSettings, with
			// version 1 passed through.
			return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
		}
	}

	public static class ToolSettingsXmlBuilder
	{
		private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
			{
				{1, Build0001}
			};
		}

		private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders
			= new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

		public static XElement BuildElement(XName name, ToolSettings data, int version)
		{
			return AtomicBuilder.BuildElement(Builders, name, data, version);
		}

		private static IEnumerable<XElement> Build0001(ToolSettings data)
		{
			// For version 1, emits the property elements of data through the framework's generic
			// builder.
			return AtomicBuilder.BuildPropertyElements(data, 1);
		}
	}

}
