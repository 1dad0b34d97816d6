/*
 * Writes BezierFilletToolSettings as an XElement with a Version attribute and reads it back, using
 * version-keyed tables that hold only format 1. Constants defines just the Version attribute name
 * and has no V0001 class of element names.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	using Quaneren.Core.Serialization;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	public static class BezierFilletToolSettingsXml
	{
		public static class Constants
		{
			public static readonly XName Version = XName.Get("Version");
		}

		public static class ElementBuilder
		{
			private static readonly AtomicElementBuilderDictionary<BezierFilletToolSettings> Builders = new AtomicElementBuilderDictionary<BezierFilletToolSettings>(GetBuilders());

			private static Dictionary<Int32, AtomicElementBuilderMethod<BezierFilletToolSettings>> GetBuilders()
			{
				return new Dictionary<Int32, AtomicElementBuilderMethod<BezierFilletToolSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			public static XElement BuildElement(XName name, BezierFilletToolSettings data, Int32 version)
			{
				// Uses the requested version if the table has it, otherwise the last entry's key.
				// A request for version 2 therefore writes Version set to 1, followed by the
				// version-1 children.
				var key = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				var version_ = new XAttribute(Constants.Version, key);
				var builder = Builders[key];
				// The attribute records the chosen key rather than the requested version, so a
				// reader sees the format the children were actually written in.
				return new XElement(name, version_, builder(data));
			}

			private static IEnumerable<XElement> Build0001(BezierFilletToolSettings data)
			{
				return AtomicBuilder.BuildPropertyElements(data, 1, null);
			}
		}

		public static class ObjectBuilder
		{
			private static readonly AtomicObjectBuilderDictionary<BezierFilletToolSettings> Builders = new AtomicObjectBuilderDictionary<BezierFilletToolSettings>(GetBuilders());

			private static Dictionary<Int32, AtomicObjectBuilderMethod<BezierFilletToolSettings>> GetBuilders()
			{
				return new Dictionary<Int32, AtomicObjectBuilderMethod<BezierFilletToolSettings>>
				{
					{
						1, Build0001
					},
				};
			}

			/// <summary>
			/// Sends the element, the version and the error record to AtomicReader.BuildObject
			/// together with this class's table, and that helper picks the reader method.
			/// </summary>
			public static BezierFilletToolSettings BuildObject(XElement element, Int32 version, Func<BezierFilletToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			private static BezierFilletToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				return AtomicReader.BuildObject<BezierFilletToolSettings>(element, 1, errorRecord, null);
			}
		}
	}
}
