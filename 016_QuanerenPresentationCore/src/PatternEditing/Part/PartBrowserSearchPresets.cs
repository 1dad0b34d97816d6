/*
 * Describes one saved part-browser search, its text and field filters, and how it is written to
 * XML. Each preset field has an AtomicElement describing its default and its version-1 XML name,
 * reader and builder. PartBrowserSearchHistoryPresetXmlBuilder maps format versions to build
 * methods, and writes either a single preset or a list of them through AtomicBuilder.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    [Obfuscation(Exclude = true)]
    public class PartBrowserSearchHistoryPreset : ObservableObject
    {
        public static readonly string TextDefault = "Nut";
        /// <summary>
        /// Pairs the backing field name "_text" with its default and with the format-1 XML name,
        /// string reader and pass-through builder.
        /// </summary>
        public static readonly AtomicElement<string> TextElement = new AtomicElement<string>("_text", TextDefault, 
            new [] {new AtomicVersion<string>(1, PartBrowserSearchHistoryPresetXmlConstants.V0001.Text, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)}
        );

        public static readonly PartBrowserSearchFilters FiltersDefault = PartBrowserSearchFilters.All;
        /// <summary>
        /// Same shape as TextElement, but the filters are read back as the enum type.
        /// </summary>
        public static readonly AtomicElement<PartBrowserSearchFilters> FiltersElement = new AtomicElement<PartBrowserSearchFilters>("_filters", FiltersDefault,
            new[] { new AtomicVersion<PartBrowserSearchFilters>(1, PartBrowserSearchHistoryPresetXmlConstants.V0001.Filters, AtomicReader.ReadAsEnum<PartBrowserSearchFilters>, AtomicBuilder.BuildAsIs) }
        );
        private readonly string _text = TextDefault;
        public string Text { get { return _text; } }
        private readonly PartBrowserSearchFilters _filters = FiltersDefault;
        public PartBrowserSearchFilters Filters { get { return _filters; } }

        public PartBrowserSearchHistoryPreset() { }

        /// <summary>
        /// Blank or whitespace text throws ArgumentNullException, so a preset built this way always
        /// holds usable search text.
        /// </summary>
        public PartBrowserSearchHistoryPreset(string text, PartBrowserSearchFilters filters)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new ArgumentNullException("text");
            _text = text;
            _filters = filters;
        }

        /// <summary>
        /// Returns the search text, which is what a list showing these presets displays.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }

    public static class PartBrowserSearchHistoryPresetXmlBuilder
    {
        /// <summary>
        /// Maps format version 1 to Build0001; a version not in this map has no builder.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<PartBrowserSearchHistoryPreset>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<PartBrowserSearchHistoryPreset>>{
                { 1, Build0001
            }};
        }

        public static XElement BuildElement(XName name, [NotNull]PartBrowserSearchHistoryPreset data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, [NotNull]IEnumerable<PartBrowserSearchHistoryPreset> data, int version)
        {
            // Writes one child element per preset, each named after the preset's runtime type
            // name, all with the same version.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        /// <summary>
        /// Built once, when the class is first used, from the version map above.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<PartBrowserSearchHistoryPreset> Builders = new AtomicElementBuilderDictionary<PartBrowserSearchHistoryPreset>(GetBuilders());

        // V0001

        private static IEnumerable<XElement> Build0001([NotNull]PartBrowserSearchHistoryPreset data)
        {
            // Version 1 writes the preset's property elements through the shared AtomicBuilder
            // helper.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
