/*
 * Reads PartBrowserSearchHistoryPreset objects and lists from XML through AtomicReader, using a
 * table of builder methods keyed by version number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
	public static class PartBrowserSearchHistoryPresetXmlReader
	{
		static Dictionary<int, AtomicObjectBuilderMethod<PartBrowserSearchHistoryPreset>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<PartBrowserSearchHistoryPreset>>()
			{
				{ 1, Build0001 }
			};
		}

		/// <summary>
		/// Built once, when the class is first used; the table holds a single entry, version 1,
		/// mapped to Build0001.
		/// </summary>
		static readonly AtomicObjectBuilderDictionary<PartBrowserSearchHistoryPreset> Builders = new AtomicObjectBuilderDictionary<PartBrowserSearchHistoryPreset>(GetBuilders());

		public static PartBrowserSearchHistoryPreset BuildObject(System.Xml.Linq.XElement element, int version, PartBrowserSearchHistoryPreset defaultValue, AtomicErrorRecord errorRecord)
		{
			// Hands the builder table, the element, the version and errorRecord to AtomicReader.
			return AtomicReader.BuildObject(Builders, element, version, errorRecord);
		}

		public static ObservableCollection<PartBrowserSearchHistoryPreset> BuildList(System.Xml.Linq.XElement element, int version, Func<ObservableCollection<PartBrowserSearchHistoryPreset>> defaultValueFunction, AtomicErrorRecord errorRecord)
		{
			// Each child element becomes one preset, built with the same version and error record;
			// an element with no children gives an empty collection.
			return new ObservableCollection<PartBrowserSearchHistoryPreset>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
		}

		static PartBrowserSearchHistoryPreset Build0001(System.Xml.Linq.XElement element, AtomicErrorRecord errorRecord)
		{
			// Passes version 1 explicitly to the generic reader.
			return AtomicReader.BuildObject<PartBrowserSearchHistoryPreset>(element, 1, errorRecord);
		}

	}
}
