/*
 * Reads GerberOptions back from XML by choosing a reader method by format version. Only version 1
 * is registered, and it builds the object through AtomicReader; this mirrors
 * GerberOptionsXmlBuilder.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Gbr
{
    public class GerberOptionsXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<GerberOptions> Builders =
            new AtomicObjectBuilderDictionary<GerberOptions>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<GerberOptions>> GetBuilders()
        {
            // Version table; each entry must match a version the XML builder can write.
            return new Dictionary<int, AtomicObjectBuilderMethod<GerberOptions>>
            {
                {1, Build0001}
            };
        }

        public static GerberOptions BuildObject(XElement element, int version, Func<GerberOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Hands the version table, element, requested version and error record to
            // AtomicReader.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static GerberOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reads version 1 properties from the element and records any problems in errorRecord.
            return AtomicReader.BuildObject<GerberOptions>(element, 1, errorRecord);
        }
    }
}
