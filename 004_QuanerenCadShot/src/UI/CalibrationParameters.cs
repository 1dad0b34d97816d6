/*
 * A WinForms dialog that shows whatever object the caller puts in SelectedObject in a property
 * grid, where edits go straight to that object, with OK and Cancel buttons that close the form
 * with matching dialog results.
 */
using System.Windows.Forms;

namespace Quaneren.CadShot.UI
{
    /// <summary>The calibration chart and camera values, edited in a property grid before calibrating.</summary>
    public class CalibrationParameters : Form
    {
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public CalibrationParameters()
        {
            Text = "Calibration Parameters";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 380);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            // The Fill grid goes in before the bottom panel, so WinForms docks the panel first and
            // the grid takes only the space left above it.
            Controls.Add(_grid);
            Controls.Add(buttons);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public object SelectedObject
        {
            get { return _grid.SelectedObject; }
            set { _grid.SelectedObject = value; }
        }
    }
}
