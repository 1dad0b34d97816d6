/*
 * Horizontal expander tool: splits the pattern along X, with Right as the positive direction and
 * Left as the negative one. The creation behaviour is inherited from the base tool.
 */
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Expanders.Horizontal
{
	internal sealed class Tool : ExpanderCreationTool
	{
		public Tool(IEditor editor) : base(editor)
		{
		}
		public override string Name => UI.Properties.Resources.CreateHorizontalExpander;
		protected override ControlPositionerType ControlType => ControlPositionerType.Horizontal;
		protected override ControlDirection PositiveDirection => ControlDirection.Right;
		protected override ControlDirection NegativeDirection => ControlDirection.Left;
	}
}
