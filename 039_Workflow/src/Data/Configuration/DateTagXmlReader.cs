/*
 * Rebuilds a DateTag from XML by selecting a reader method by format version. Version 1 is the
 * only entry, and it reads the tag back from its version-1 property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class DateTagXmlReader
    {
        /// <summary>
        /// Private, so callers read only through BuildObject.
        /// </summary>
        static readonly AtomicObjectBuilderDictionary<DateTag> Builders = new AtomicObjectBuilderDictionary<DateTag>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<DateTag>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicObjectBuilderMethod<DateTag>> {{1, Build0001}};

            return builders;
        }

        public static DateTag BuildObject(XElement element, int version, DateTag defaultValue, AtomicErrorRecord errorRecord)
        {
            // defaultValue is not forwarded; AtomicReader.BuildObject receives only the table,
            // element, version and error record.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        static DateTag Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<DateTag>(element, 1, errorRecord);
        }
    }
}
