/*
 * Pans the host view by the mouse movement between the last and current points. A left drag
 * normally captures the mouse from press to release. With Override set, press and release are
 * ignored and every move pans, whatever the button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Quaneren.UI
{
  public class PanTool : EntityTool
  {
    private bool _bOverride = false;

    public PanTool(IToolHost host) : base(host)
    {
    }

    public override string Name
    {
      get { return "Pan"; }
    }

    public bool Override
    {
      get { return _bOverride; }
      set { _bOverride = value; }
    }

    public override void MouseDown(MouseButtons button)
    {
      if (Override)
        return;
      if (button == MouseButtons.Left)
      {
        Host.Capture = true;
      }
    }

    public override void MouseMove(MouseButtons button)
    {
      if (Override || button == MouseButtons.Left)
      {
        Host.Cursor = EditorCursors.PanDown;
        // The offset is current minus last, so moving from (10,20) to (13,18) pans by (3,-2).
        Host.Pan(new Point(CurrentMousePoint.X - LastMousePoint.X, CurrentMousePoint.Y - LastMousePoint.Y));
      }
      else
        Host.Cursor = EditorCursors.Pan;
    }

    public override void MouseUp(MouseButtons button)
    {
      if (Override)
        return;
      if (button == MouseButtons.Left)
        Host.Capture = false;
    }
  }
}
