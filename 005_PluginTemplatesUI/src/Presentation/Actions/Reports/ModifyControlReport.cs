/*
 * Three undo/redo reports for control edits: modify, remove and add. Each builds its Title from a
 * verb resource and the affected control through OperationReportHelper.GetControlTitle, and puts
 * the control's string form in Details. The modify report also lists the new control and the
 * change type. The add report takes its icon name from the caller, not a fixed string.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class ModifyControlReport : OperationReport
    {
        public ModifyControlReport(Control oldControl, Control newControl, ControlChangeType change) : base(null, null)
        {
            // The title is built from the old control, so it names the control as it was before
            // the change.
            Title = OperationReportHelper.GetControlTitle(Resources.Modify, oldControl);
            Details = string.Format("Old:\n{0}\n\nNew:\n{1}\n\nChange Type:\n{2}", oldControl, newControl, change);
        }

        public override string Title { get; }

        public override string Description => Resources.ModifyControlText;

        public override string ImageName => "Properties";

        public override string Details { get; }
    }

	public class RemoveControlReport : OperationReport
	{
		public RemoveControlReport(Control control) : base(null, null)
		{
			// Details holds just the removed control's string form, with no heading.
			Title = OperationReportHelper.GetControlTitle(Resources.Remove, control);
			Details = control.ToString();
		}

		public override string Title { get; }

		public override string Description => Resources.RemoveControlText;

		public override string ImageName => "Delete";

		public override string Details { get; }
	}

	public class AddControlReport : OperationReport
	{
		/// <summary>
		/// imageName is stored as given and returned by ImageName, so each caller picks the icon
		/// for the kind of control added.
		/// </summary>
		public AddControlReport(Control control, string imageName) : base(null, null)
		{
			Title = OperationReportHelper.GetControlTitle(Resources.Add, control);
			Details = control.ToString();
			ImageName = imageName;
		}

		public override string Title { get; }

		public override string Description => Resources.AddControlText;

		public override string ImageName { get; }

		public override string Details { get; }
	}
}
