/*
 * Horizontal extender tool: a two-point extender whose value is the X distance between the points.
 */
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Extenders.Horizontal
{
	internal sealed class Tool : ExtenderCreationTool
	{
		public Tool(IEditor editor) : base(editor)
		{
		}
		protected override ControlPositionerType ControlType => ControlPositionerType.Horizontal;
		public override string Name => UI.Properties.Resources.CreateHorizontalExtender;
	}
}
