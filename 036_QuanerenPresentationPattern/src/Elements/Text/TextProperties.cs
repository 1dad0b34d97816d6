/*
 * Property panel model for a text entity. It builds one TextGeometry for the entity and exposes it
 * as Geometry, with a localized header and a fixed image key, and it forwards plotting tool
 * selection to that geometry.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    [Obfuscation(Exclude = true)]
    public class TextProperties : ElementProperties
    {
        private readonly TextGeometry _textGeometry;

        public TextProperties(IEditor editor, Entity entity)
            : base(editor, entity)
        {
            _textGeometry = new TextGeometry(editor, entity);
        }

        public override string Header { get { return Core.Properties.Resources.TextPropertiesLabel; } }

        public override string ImageName { get { return "Text"; } }

        public override ElementGeometry Geometry { get { return _textGeometry; } }

        /// <summary>
        /// Goes through ChangeTool so the height is clamped to the new tool's minimum before the
        /// tool is assigned.
        /// </summary>
        protected override void SetSelectedPlottingTool(Tool tool)
        {
            _textGeometry.ChangeTool(tool);
        }
    }
}
