/*
 * Writes ArcFilletToolSettings as an XElement carrying a Version attribute and reads it back. Each
 * direction goes through a table keyed by format version whose only entry is 1. Constants.V0001
 * lists two version-1 names, UseCustomRadius and Radius.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	using Quaneren.Core.Serialization;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	public static class ArcFilletToolSettingsXml
	{
		public static class Constants
		{
			/// <summary>
			/// Name of the attribute that BuildElement adds to record the format version it
			/// actually wrote.
			/// </summary>
			public static readonly XName Version = XName.Get("Version");

			public static class V0001
			{
				public static readonly XName UseCustomRadius = XName.Get("UseCustomRadius");
				public static readonly XName Radius = XName.Get("Radius");
			}
		}

		public static class ElementBuilder
		{
			private static readonly AtomicElementBuilderDictionary<ArcFilletToolSettings> Builders = new AtomicElementBuilderDictionary<ArcFilletToolSettings>(GetBuilders());

			private static Dictionary<Int32, AtomicElementBuilderMethod<ArcFilletToolSettings>> GetBuilders()
			{
				return new Dictionary<Int32, AtomicElementBuilderMethod<ArcFilletToolSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			public static XElement BuildElement(XName name, ArcFilletToolSettings data, Int32 version)
			{
				// A version missing from the table falls back to the last entry's key. For
				// example, asking for version 3 gives key 1, the only entry, so the attribute says
				// 1 and Build0001 writes the children. If the table were empty, Last would throw.
				var key = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				var version_ = new XAttribute(Constants.Version, key);
				var builder = Builders[key];
				// The XElement constructor adds the Version attribute first, then each element of
				// the sequence the builder returns as a child.
				return new XElement(name, version_, builder(data));
			}

			private static IEnumerable<XElement> Build0001(ArcFilletToolSettings data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1, null);
			}
		}

		public static class ObjectBuilder
		{
			private static readonly AtomicObjectBuilderDictionary<ArcFilletToolSettings> Builders = new AtomicObjectBuilderDictionary<ArcFilletToolSettings>(GetBuilders());

			private static Dictionary<Int32, AtomicObjectBuilderMethod<ArcFilletToolSettings>> GetBuilders()
			{
				return new Dictionary<Int32, AtomicObjectBuilderMethod<ArcFilletToolSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			public static ArcFilletToolSettings BuildObject(XElement element, Int32 version, Func<ArcFilletToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			private static ArcFilletToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<ArcFilletToolSettings>(element, 1, errorRecord, null);
			}
		}
	}
}
