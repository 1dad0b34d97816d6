/*
 * Supplies the explorer entry for a text element. It shows the "Text" image and a resource-based
 * name. The detail line holds the element's quoted text and its font name, and there is an error
 * message for an invalid font.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    [Obfuscation(Exclude = true)]
    public class FontExplorerItem : ElementExplorerBaseItem
    {
        private readonly FontEntity _entity;

        public FontExplorerItem(IPatternEditor editor, EntityVisual visual) : base(editor, visual)
        {
            // The cast requires the visual to hold a FontEntity; any other entity type throws
            // InvalidCastException here, before any property can be read.
            _entity = (FontEntity)visual.Entity;
        }

        public override string ImageName => "Text";

        public override string Name => Resources.Text;

        /// <summary>
        /// For example, text Hello in a font named Arial gives "Hello", Arial.
        /// </summary>
        public override string Details => $"\"{_entity.Text}\", {_entity.Font.Name}";

        public override string ErrorMessage => Properties.Resources.InvalidFontErrorMessage;

    }
}
