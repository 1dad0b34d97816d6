/*
 * Reads a MaterialIdTag from XML by picking a reader method by format version. Version 1 is the
 * sole entry and rebuilds the tag from its version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class MaterialIdTagXmlReader
    {
        static readonly AtomicObjectBuilderDictionary<MaterialIdTag> Builders = new AtomicObjectBuilderDictionary<MaterialIdTag>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<MaterialIdTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicObjectBuilderMethod<MaterialIdTag>> {{1, Build0001}};

            return builders;
        }

        public static MaterialIdTag BuildObject(XElement element, int version, MaterialIdTag defaultValue, AtomicErrorRecord errorRecord)
        {
            // defaultValue is not forwarded; only the table, element, version and error record
            // reach AtomicReader.BuildObject.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        static MaterialIdTag Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // FileTagXmlReader reaches this through BuildObject.
            return AtomicReader.BuildObject<MaterialIdTag>(element, 1, errorRecord);
        }
    }
}
