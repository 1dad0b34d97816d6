/*
 * Reads Position and Notch values back from versioned XML, matching the element builders. Each
 * class keeps a table from format version number to a read method. Its BuildObject hands that
 * table, the element, the version and the caller's AtomicErrorRecord to AtomicReader.BuildObject.
 * The version-1 entry in each table calls the generic AtomicReader.BuildObject overload with
 * version 1 and the same error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
    public static class PositionXmlReader
    {
        /// <summary>
        /// Built once, on first use of the class, from GetBuilders; the key is the version number a
        /// caller passes to BuildObject.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<Position> Builders = new AtomicObjectBuilderDictionary<Position>(GetBuilders());

        private static Dictionary<Int32, AtomicObjectBuilderMethod<Position>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<Position>>
            {
                { 1, Build0001 }
            };
        }

        public static Position BuildObject(XElement element, Int32 version, Func<Position> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Version-1 reader: calls the generic AtomicReader.BuildObject overload for Position with
        /// version 1 and passes the caller's error record along.
        /// </summary>
        private static Position Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<Position>(element, 1, errorRecord);
        }
    }

    public static class NotchXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<Notch> Builders = new AtomicObjectBuilderDictionary<Notch>(GetBuilders());

        private static Dictionary<Int32, AtomicObjectBuilderMethod<Notch>> GetBuilders()
        {
            return new Dictionary<Int32, AtomicObjectBuilderMethod<Notch>>
            {
                { 1, Build0001 }
            };
        }

        public static Notch BuildObject(XElement element, Int32 version, Func<Notch> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static Notch Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<Notch>(element, 1, errorRecord);
        }
    }
}
