/*
 * Reads a MaterialNameTag from XML by selecting a reader method by format version. Version 1 is
 * the sole entry and rebuilds the tag from its version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class MaterialNameTagXmlReader
    {
        static readonly AtomicObjectBuilderDictionary<MaterialNameTag> Builders = new AtomicObjectBuilderDictionary<MaterialNameTag>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<MaterialNameTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicObjectBuilderMethod<MaterialNameTag>> {{1, Build0001}};

            return builders;
        }

        public static MaterialNameTag BuildObject(XElement element, int version, MaterialNameTag defaultValue, AtomicErrorRecord errorRecord)
        {
            // defaultValue is not forwarded; only the table, element, version and error record
            // reach AtomicReader.BuildObject.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        static MaterialNameTag Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // FileTagXmlReader reaches this through BuildObject when the element is named
            // MaterialNameTag.
            return AtomicReader.BuildObject<MaterialNameTag>(element, 1, errorRecord);
        }
    }
}
