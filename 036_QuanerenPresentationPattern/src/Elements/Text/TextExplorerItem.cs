/*
 * Supplies the explorer entry for a text entity: a fixed image key, a localized label, the
 * entity's text in double quotes as its details, and a localized invalid-text error message.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    [Obfuscation(Exclude = true)]
    public class TextExplorerItem : ElementExplorerBaseItem
    {
        private readonly TextEntity _entity;

        public TextExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            // The cast throws InvalidCastException if the visual holds any entity other than a
            // TextEntity.
            _entity = (TextEntity)visual.Entity;
        }

        public override string ImageName { get { return "Text"; } }

        public override string Name { get { return Core.Properties.Resources.TextLabel; } }

        public override string Details { get { return "\"" + _entity.Text + "\""; } }

        public override string ErrorMessage { get { return Properties.Resources.InvalidTextErrorMessage; } }
    }
}
