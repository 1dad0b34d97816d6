/*
 * Supplies visual dependencies for one template definition, of which only the tool map is
 * provided.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public sealed class TemplatesVisualDependencyContainer : VisualDependencyContainer
    {
        private readonly TemplateDefinition _definition;

        /// <summary>
        /// The base constructor receives null for all three of its arguments. ToolMap is read from
        /// the definition on each access, so it follows changes to the definition's map.
        /// </summary>
        public TemplatesVisualDependencyContainer(TemplateDefinition definition) : base(null, null, null)
        {
            _definition = definition;
        }

        public override ToolMap ToolMap => _definition.ToolMap;
    }
}
