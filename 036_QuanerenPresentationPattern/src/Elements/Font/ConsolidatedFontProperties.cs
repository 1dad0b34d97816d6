/*
 * Backs the text properties panel for several entities at once: a resource header, the "Text"
 * image name, and a consolidated font geometry over the same entity list.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedFontProperties : ConsolidatedElementProperties
    {
        public ConsolidatedFontProperties(IEditor editor, List<Entity> entities) : base(editor, entities)
        {
            // Geometry is get-only, so this is its only assignment.
            Geometry = new ConsolidatedFontGeometry(editor, entities);
        }

        public override string Header
        {
            get { return Resources.TextPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Text"; }
        }

        public override ConsolidatedElementGeometry Geometry { get; }
    }
}
