/*
 * Reads and writes ConsolidatedSettings as XML through tables that map a format version number to
 * a reader or writer function. Each class holds one static table, filled once from GetBuilders,
 * and each table maps version 1 only. BuildObject passes the element and the requested version to
 * AtomicReader, which dispatches through the table; Build0001 then hands off to the generic reader
 * for version 1. BuildElement is the write-side mirror: its Build0001 has AtomicBuilder emit one
 * element per property.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using System.Xml.Linq;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate
{
    public static class ConsolidatedSettingsXmlReader
    {
        #region Builders

        // ReSharper disable once InconsistentNaming
        private static readonly AtomicObjectBuilderDictionary<ConsolidatedSettings> Builders =
            new AtomicObjectBuilderDictionary<ConsolidatedSettings>(GetBuilders());

        /// <summary>
        /// Supplies the version table once for the static Builders field. Supporting another format
        /// version means adding an entry here and, for writing, in ConsolidatedSettingsXmlBuilder.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<ConsolidatedSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ConsolidatedSettings>>
            {
                {1, Build0001}
            };
        }

        #endregion Builders

        public static ConsolidatedSettings BuildObject(XElement element, int version, Func<ConsolidatedSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static ConsolidatedSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ConsolidatedSettings>(element, 1, errorRecord);
        }
    }

    public static class ConsolidatedSettingsXmlBuilder
    {
        #region Builders

        // ReSharper disable once InconsistentNaming
        private static readonly AtomicElementBuilderDictionary<ConsolidatedSettings> Builders =
            new AtomicElementBuilderDictionary<ConsolidatedSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ConsolidatedSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ConsolidatedSettings>>
            {
                {1, Build0001}
            };
        }

        #endregion Builders

        public static XElement BuildElement(XName name, ConsolidatedSettings data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// AtomicBuilder produces the child elements from the object's properties under version 1
        /// rules.
        /// </summary>
        private static IEnumerable<XElement> Build0001(ConsolidatedSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
