using Quaneren.Presentation.Core.ThemeEditor.Revisions;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    /// <summary>
    /// Represents a UI revision project.
    /// </summary>
    public class UiRevisionProject
    {
        #region Fields

        private readonly ResourceRevisionDictionary _resourceRevisions;
        private readonly Presets _presets;
        /// <summary>
        /// Icon revisions are held here but are not written by UiRevisionProjectXmlWriter.
        /// </summary>
        private readonly IconRevisionCollection _iconRevisions;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialises a UI revision project with the specified resource revisions, presets, and 
        /// icon revisions.
        /// </summary>
        /// <param name="resourceRevisions">All the resource revisions the project has.</param>
        /// <param name="presets">All the presets the project has.</param>
        /// <param name="iconRevisions">All the icon revisions the project has.</param>
        public UiRevisionProject( ResourceRevisionDictionary resourceRevisions, Presets presets,
                                  IconRevisionCollection iconRevisions ) {
            // The collections are stored by reference, so later changes by the caller show through
            // these properties.
            _resourceRevisions = resourceRevisions;
            _presets = presets;
            _iconRevisions = iconRevisions;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the resource revisions.
        /// </summary>
        public ResourceRevisionDictionary ResourceRevisions { get { return _resourceRevisions; } }

        /// <summary>
        /// Gets the presets.
        /// </summary>
        public Presets Presets { get { return _presets; } }

        /// <summary>
        /// Gets the icon revisions.
        /// </summary>
        public IconRevisionCollection IconRevisions { get { return _iconRevisions; } }
        #endregion
    }
}
