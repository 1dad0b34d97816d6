/*
 * Writes Position and Notch values as versioned XML elements. Each class keeps a table from format
 * version number to a method that emits the child elements for that version. Its BuildElement
 * passes the table, element name, value and requested version to AtomicBuilder.BuildElement.
 * Version 1 is the only entry in either table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
    public static class PositionXmlBuilder
    {
        /// <summary>
        /// Built once, on first use of the class, from the table that GetBuilders returns; a new
        /// format version needs a new entry there.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<Position> Builders = new AtomicElementBuilderDictionary<Position>(GetBuilders());

        private static Dictionary<Int32, AtomicElementBuilderMethod<Position>> GetBuilders()
        {
            return new Dictionary<Int32, AtomicElementBuilderMethod<Position>>
            {
                { 1, Build0001 }
            };
        }

        public static XElement BuildElement(XName name, Position data, Int32 version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version-1 layout: passes the value and version number 1 to
        /// AtomicBuilder.BuildPropertyElements.
        /// </summary>
        private static IEnumerable<XElement> Build0001(Position data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }

    public static class NotchXmlBuilder
    {
        private static readonly AtomicElementBuilderDictionary<Notch> Builders = new AtomicElementBuilderDictionary<Notch>(GetBuilders());

        private static Dictionary<Int32, AtomicElementBuilderMethod<Notch>> GetBuilders()
        {
            return new Dictionary<Int32, AtomicElementBuilderMethod<Notch>>
            {
                { 1, Build0001 }
            };
        }

        public static XElement BuildElement(XName name, Notch data, Int32 version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(Notch data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
