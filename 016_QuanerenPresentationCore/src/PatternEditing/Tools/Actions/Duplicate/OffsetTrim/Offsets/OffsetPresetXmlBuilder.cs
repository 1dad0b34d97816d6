/*
 * Writes offset presets to XML. BuildElement picks a registered builder by version number, and
 * only version 1 exists. BuildList wraps one such element per preset inside a container element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public static class OffsetPresetXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<OffsetPreset> Builders = new AtomicElementBuilderDictionary<OffsetPreset>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<OffsetPreset>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<OffsetPreset>>
                   {
                       { 1, Build0001 },
                   };
        }

        public static XElement BuildElement(XName name, OffsetPreset data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        public static XElement BuildList(XName name, IEnumerable<OffsetPreset> data, int version)
        {
            // Each child element is named after the preset's runtime type, e.g. OffsetPreset for a
            // plain instance; an empty sequence gives an empty container.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }

        private static IEnumerable<XElement> Build0001(OffsetPreset data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
