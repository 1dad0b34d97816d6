using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Templates.Engine;

namespace Plugin.Templates.UI.TemplateEditing
{
    /// <summary>
    /// Defines the entities that are required to use an <see cref="IEditor"/> in the context of editing a <see cref="Template"/>. 
    /// None of these properties are mutable once the editor has been initialized.
    /// </summary>
    public class TemplateDefinition
    {
        #region Private Members

        private readonly Template _template;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the class from its required definitional entities.
        /// </summary>
        /// <param name="template">The <see cref="Template"/> being edited.</param>
        /// <param name="toolCollection">The definitive map of known <see cref="ToolGroup"/> names to their corresponding <see cref="Tool"/>s.</param>
        /// <param name="toolMap">The <see cref="ToolMap"/> that maps <see cref="ToolGroup"/>s to their corresponding <see cref="Tool"/>s.
        /// These must be consistent with the definitive <paramref name="toolCollection"/>.</param>
        /// <exception cref="ArgumentNullException">If any of the parameters are <see langword="null"/>.</exception>
        public TemplateDefinition(Template template, ToolCollection toolCollection, ToolMap toolMap)
        {
            // The template is stored before SetUpEnginePatterns runs, and all three arguments are
            // checked before any work is done, so a partly built instance is never left behind.
            _template = template ?? throw new ArgumentNullException(nameof(template));
            ToolCollection = toolCollection ?? throw new ArgumentNullException(nameof(toolCollection));
            ToolMap = toolMap ?? throw new ArgumentNullException(nameof(toolMap));
            SetUpEnginePatterns(template);
        }

        /// <summary>
        /// Constructs the class from its required definitional entities.
        /// </summary>
        /// <param name="template">The <see cref="Template"/> being edited.</param>
        /// <param name="toolCollectionSource">The source of the definitive map of known <see cref="ToolGroup"/> names to their corresponding <see cref="Tool"/>s.</param>
        /// <param name="toolReferences">The <see cref="ToolReference"/>s that can be used to map <see cref="ToolGroup"/>s to their corresponding <see cref="Tool"/>s.
        /// These must be consistent with the definitive <paramref name="toolCollectionSource"/>.</param>
        /// <exception cref="ArgumentNullException">If any of the parameters are <see langword="null"/>.</exception>
        public TemplateDefinition(Template template, IToolCollectionSource toolCollectionSource, ReadOnlyDictionary<Layer, ToolReference> toolReferences)
        {
            // The source is checked first because it is dereferenced below; toolReferences is
            // passed to ToolMap without a null check here, so rejecting null depends on that
            // constructor.
            if (toolCollectionSource == null) throw new ArgumentNullException(nameof(toolCollectionSource));
            _template = template ?? throw new ArgumentNullException(nameof(template));
            // The tool map is built from the collection just fetched, which keeps the map
            // consistent with the definitive collection as the summary requires.
            ToolCollection = toolCollectionSource.GetToolCollection();
            ToolMap = new ToolMap(toolReferences, ToolCollection);
            SetUpEnginePatterns(template);
        } 
        #endregion

        #region Public Interface

        /// <summary>
        /// The <see cref="Template"/> to be edited.
        /// </summary>
        public Template Template => _template;
        /// <summary>
        /// The definitive map of known <see cref="ToolGroup"/> names to their corresponding <see cref="Tool"/>s.
        /// </summary>
        public ToolCollection ToolCollection { get; private set; }
        /// <summary>
        /// The <see cref="ToolMap"/> that maps <see cref="ToolGroup"/>s to their corresponding <see cref="Tool"/>s. The <see cref="ToolReference"/>s
        /// in this map must be consistent with the the definitive <see cref="ToolCollection"/>.
        /// </summary>
        public ToolMap ToolMap { get; }

        /// <summary>
        /// Maps each pattern's persistent id to the pattern as it was when the definition was
        /// built; it is filled once in the constructor and holds those same instances afterwards.
        /// </summary>
        public Dictionary<Guid, TemplatePattern> OriginalEnginePatterns { get; private set; }


        #endregion

        #region Private Interface

        private void SetUpEnginePatterns(Template template)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so a template with two
            // patterns sharing a PersistentId makes construction fail; an empty template gives an
            // empty map.
            OriginalEnginePatterns = new Dictionary<Guid, TemplatePattern>();
            foreach (var pattern in template.TemplatePatterns)
            {
                OriginalEnginePatterns.Add(pattern.PersistentId, pattern);
            }
        }
        #endregion
    }
}
