/*
 * Distance extender tool: the two-point extender that measures straight from start to end, with
 * its own brush and point validator.
 */
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Extenders;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;

namespace Plugin.Templates.UI.Tools.Creation.Extenders.Distance
{
	internal sealed class Tool : ExtenderCreationTool
	{
		public Tool(IEditor editor) : base(editor)
		{
		}
		protected override ControlPositionerType ControlType => ControlPositionerType.Distance;

		private int? _brush;
		/// <summary>
		/// The brush index is looked up in the editor's control brushes on first use and reused
		/// afterwards.
		/// </summary>
		protected override int Brush => _brush ?? (_brush = Editor.Brushes.Controls[TemplateBrush.DistanceExtender]).Value;

		public override Control GetControl()
		{
			// Unlike the base tool, no direction is derived from the two points; the direction is
			// passed as undetermined.
			return new Extender(Start.Id, End.Id, ControlType, ControlDirection.Undetermined, Properties.VariableName, Properties.NativeValue, Properties.NativeOffset, true);
		}

		protected override System.Type PointValidatorType => typeof(DistanceExtenderPointValidator);
		public override string Name => UI.Properties.Resources.CreateDistanceExtender;
	}
}
