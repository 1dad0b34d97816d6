using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SharpShell.SharpPreviewHandler;

namespace Quaneren.PreviewHandler.Example
{
    /// <summary>
    /// Does the host's part for the preview handler, as Explorer's preview pane does: creates the
    /// handler for a file and shows the control it returns in a window, and writes what it shows.
    /// <c>PreviewHost &lt;file&gt; [seconds]</c>: with seconds, the window closes after that long.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            int seconds = 0;
            if (args.Length < 1 || (args.Length > 1 && !int.TryParse(args[1], out seconds)))
            {
                Console.Error.WriteLine("PreviewHost <file.project|.CadShot|.templates|.hideshot> [seconds]");
                return 2;
            }

            PreviewHandlerControl control = PreviewHandlerHost.Preview(typeof(PreviewImageHandler), Path.GetFullPath(args[0]));

            var form = new Form { Text = Path.GetFileName(args[0]), ClientSize = new Size(400, 500) };
            form.Controls.Add(control);
            control.Dock = DockStyle.Fill;
            form.Shown += (sender, e) =>
            {
                foreach (Control shown in control.Controls)
                {
                    if (shown is PictureBox pictureBox && pictureBox.Image != null)
                    {
                        Console.WriteLine("Preview image {0} x {1}", pictureBox.Image.Width, pictureBox.Image.Height);
                    }
                    else if (shown is Label label && !string.IsNullOrEmpty(label.Text))
                    {
                        Console.WriteLine("Message: {0}", label.Text);
                    }
                }

                if (args.Length > 1)
                {
                    var timer = new Timer { Interval = Math.Max(1, seconds * 1000) };
                    timer.Tick += (s, a) => form.Close();
                    timer.Start();
                }
            };

            Application.Run(form);
            return 0;
        }
    }
}
