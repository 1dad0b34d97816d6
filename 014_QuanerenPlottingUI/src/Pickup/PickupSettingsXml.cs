/*
 * Holds the version tables for reading and writing PickupSettings as XML, and the element names of
 * version 1. ElementBuilder and ObjectBuilder each map a version number to a method; both hold
 * version 1 only. BuildElement and BuildObject pass their version on to AtomicBuilder or
 * AtomicReader together with that table. The V0001 names are the ones the AtomicElement fields of
 * PickupSettings refer to.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Plotting.UI.Pickup
{
	/// <summary>
	/// XML names and the version 1 reader and writer for PickupSettings.
	/// </summary>
	public static class PickupSettingsXml
	{
		public static class ElementBuilder
		{
			/// <summary>
			/// Built once from GetBuilders; a new file version needs an entry here and a matching
			/// one in ObjectBuilder.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<PickupSettings> Builders = new AtomicElementBuilderDictionary<PickupSettings>(GetBuilders());

			private static Dictionary<int, AtomicElementBuilderMethod<PickupSettings>> GetBuilders() =>
				new Dictionary<int, AtomicElementBuilderMethod<PickupSettings>>
				{
					{ 1, Build0001 },
				};

			public static XElement BuildElement(XName name, PickupSettings data, int version) =>
				AtomicBuilder.BuildElement(Builders, name, data, version);

			private static IEnumerable<XElement> Build0001(PickupSettings data) =>
				AtomicBuilder.BuildPropertyElements(data, 1);
		}

		public static class ObjectBuilder
		{
			private static readonly AtomicObjectBuilderDictionary<PickupSettings> Builders = new AtomicObjectBuilderDictionary<PickupSettings>(GetBuilders());

			private static Dictionary<int, AtomicObjectBuilderMethod<PickupSettings>> GetBuilders() =>
				new Dictionary<int, AtomicObjectBuilderMethod<PickupSettings>>
				{
					{ 1, Build0001 },
				};

			public static PickupSettings BuildObject(XElement element, int version, Func<PickupSettings> defaultValueFunction, AtomicErrorRecord errorRecord) =>
				AtomicReader.BuildObject(Builders, element, version, errorRecord);

			private static PickupSettings Build0001(XElement element, AtomicErrorRecord errorRecord) =>
				AtomicReader.BuildObject<PickupSettings>(element, 1, errorRecord);
		}

		public static class Constants
		{
			/**************************
			 * DocumentFile File Version 1
			 **************************/
			public static class V0001
			{
				/// <summary>
				/// nameof makes each XML name equal to the constant's own name, so renaming a
				/// constant changes the name written and stops older files from being read.
				/// </summary>
				public static readonly XName MainWindowLocation = XName.Get(nameof(MainWindowLocation));
				public static readonly XName MainWindowSize = XName.Get(nameof(MainWindowSize));
				public static readonly XName MainWindowMaximized = XName.Get(nameof(MainWindowMaximized));
				public static readonly XName ShowWindowAutomatically = XName.Get(nameof(ShowWindowAutomatically));
				public static readonly XName IsZoomingToCurrent = XName.Get(nameof(IsZoomingToCurrent));
			}
		}
	}
}
