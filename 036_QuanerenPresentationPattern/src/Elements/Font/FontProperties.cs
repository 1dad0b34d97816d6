/*
 * Backs the text properties panel for a single entity: a resource header, the "Text" image name,
 * and a font geometry for that entity.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    [Obfuscation(Exclude = true)]
    public class FontProperties : ElementProperties
    {
        public FontProperties(IEditor editor, Entity entity) : base(editor, entity)
        {
            // Geometry is get-only, so this constructor sets it once.
            Geometry = new FontGeometry(editor, entity);
        }

        public override string Header
        {
            get { return Resources.TextPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Text"; }
        }

        public override ElementGeometry Geometry { get; }
    }
}
