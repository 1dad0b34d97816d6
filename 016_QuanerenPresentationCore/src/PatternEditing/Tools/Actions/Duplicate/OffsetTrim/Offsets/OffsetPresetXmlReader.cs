/*
 * Reads offset presets back from XML and mirrors the builder: BuildObject picks the single
 * registered version-1 reader by version, and BuildList turns a container element into a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public static class OffsetPresetXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<OffsetPreset> Builders = new AtomicObjectBuilderDictionary<OffsetPreset>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<OffsetPreset>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<OffsetPreset>>
                   {
                       { 1, Build0001 },
                   };
        }

        public static OffsetPreset BuildObject(XElement element, int version, OffsetPreset defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        public static List<OffsetPreset> BuildList(XElement element, int version, System.Func<List<OffsetPreset>> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Every child element is read whatever its name, each with the same version and the
            // shared error record; a container with no children gives an empty list.
            return element.Elements().Select(e => BuildObject(e, version, default(OffsetPreset), errorRecord)).ToList();
        }

        private static OffsetPreset Build0001(XElement element,AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<OffsetPreset>(element, 1,errorRecord);
        }
    }
}
