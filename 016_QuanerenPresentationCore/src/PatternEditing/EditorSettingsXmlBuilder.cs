using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Provides an extension method to build a <see cref="XElement"/> from a <see cref="EditorSettings"/>.
    /// </summary>
    public static class EditorSettingsXmlBuilder
    {
        #region Variables

        private static readonly AtomicElementBuilderDictionary<EditorSettings> Builders = new AtomicElementBuilderDictionary<EditorSettings>(GetBuilders());

        #endregion

        #region Methods

        /// <summary>
        /// Maps each format version to its writer; adding a version means adding an entry here and
        /// one in the reader.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<EditorSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<EditorSettings>>
                   {
                       {1, Build0001}
                   };
        }

        /// <summary>
        /// Creates an xml element from the specified editor settings, using the specified version.
        /// </summary>
        public static XElement BuildElement(XName name, EditorSettings data, int version)
        {
            // The version picks the writer from Builders.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(EditorSettings data)
        {
            // Version 1 writes the settings' properties as child elements with no extra handling.
            return AtomicBuilder.BuildPropertyElements(data, 1, null);
        }

        #endregion
    }
}
