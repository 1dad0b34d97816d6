/*
 * Reads EditorSettings from XML according to a version number. A static table maps each supported
 * version to a reader method, and BuildObject passes that table, the element, the version and the
 * error record to AtomicReader.BuildObject. Version 1 is the only entry; its method reads the
 * element through the generic AtomicReader.BuildObject overload at version 1. Supporting a new
 * format means adding a numbered method and registering it in GetBuilders.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Provides methods to read a <see cref="EditorSettings"/> xml document.
    /// </summary>
    public static class EditorSettingsXmlReader
    {
        #region Variables

        /// <summary>
        /// Built once by the static initializer, which calls GetBuilders.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<EditorSettings> Builders = new AtomicObjectBuilderDictionary<EditorSettings>(GetBuilders());

        #endregion

        #region Methods

        /// <summary>
        /// Keys are format version numbers; each value reads one version of the element.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<EditorSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<EditorSettings>>
                   {
                       {1, Build0001}
                   };
        }

        /// <summary>
        /// Reads and creates a <see cref="EditorSettings"/> from a specified version of xml.
        /// </summary>
        public static EditorSettings BuildObject(XElement element, int version, Func<EditorSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region Version Methods

        /// <summary>
        /// Reader for version 1, registered under key 1 in GetBuilders.
        /// </summary>
        private static EditorSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<EditorSettings>(element, 1, errorRecord);
        }

        #endregion

        #endregion
    }
}
