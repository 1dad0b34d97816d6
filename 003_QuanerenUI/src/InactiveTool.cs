/*
 * Supplies an EntityTool whose four mouse handlers ignore their input, so a host can install it
 * when mouse events should change nothing.
 */
using System.Windows.Forms;

namespace Quaneren.UI
{
	/// <summary>
	/// A tool that does nothing.
	/// </summary>
	public class InactiveTool : EntityTool
	{
		public InactiveTool(IToolHost view)
			: base(view)
		{
		}

		public override void MouseUp(MouseButtons button)
		{
		}

		public override void MouseDown(MouseButtons button)
		{
		}

		public override void MouseMove(MouseButtons button)
		{
		}

		public override void MouseDoubleClick(MouseButtons button)
		{
		}
	}
}
