/*
 * Vertical expander tool: splits the pattern along Y, with Up as the positive direction and Down
 * as the negative one. The creation behaviour is inherited from the base tool.
 */
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Expanders.Vertical
{
	internal sealed class Tool : ExpanderCreationTool
	{
		public Tool(IEditor editor) : base(editor)
		{
		}
		public override string Name => UI.Properties.Resources.CreateVerticalExpander;
		protected override ControlPositionerType ControlType => ControlPositionerType.Vertical;
		protected override ControlDirection PositiveDirection => ControlDirection.Up;
		protected override ControlDirection NegativeDirection => ControlDirection.Down;
	}
}
