/*
 * Shows an image stored inside a ZIP-based file as a shell preview. DoPreview checks the ZIP
 * signature, takes preview.jpg or else preview.png from the archive and shows it. When no image is
 * found or reading fails, it shows a localized message instead. The image's height-to-width ratio
 * is kept, and each resize either rescales the original image to the control's width and centres
 * it vertically, or recentres the message. DoPreview must run first, since it subscribes the
 * resize handler and sets _icon.
 */
using SharpShell.SharpPreviewHandler;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace Quaneren.PreviewHandler
{
    public partial class PreviewImageHandlerControl : PreviewHandlerControl
    {
        private Image _icon;
        /// <summary>
        /// Height divided by width of the extracted image; for example, 300 wide by 150 high gives
        /// 0.5, so a 400-wide control draws it 200 high.
        /// </summary>
        private double _ratio;

        public PreviewImageHandlerControl()
        {
            InitializeComponent();
        }

        private static string GetNoPreviewMessage()
        {
            // Only English, French and Japanese UI cultures set the resource culture; any other
            // language leaves it unchanged, so the resource lookup decides the text.
            switch (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName)
            {
                case "en":
                    Properties.Resources.Culture = new CultureInfo("en-US");
                    break;
                case "fr":
                    Properties.Resources.Culture = new CultureInfo("fr-FR");
                    break;
                case "ja":
                    Properties.Resources.Culture = new CultureInfo("ja-JP");
                    break;
            }
            return Properties.Resources.NoPreview;
        }

        public void DoPreview(string selectedFilePath)
        {
            // Each call adds another subscription, so calling DoPreview twice runs the resize
            // logic twice per change.
            SizeChanged += new EventHandler(HandleSizeChanged);
            Anchor = AnchorStyles.Left;
            Margin = new Padding(10, 0, 10, 0);
            pictureBox1.Dock = DockStyle.Fill;
            try
            {
                _icon = ExtractImage(selectedFilePath);

                if (_icon == null)
                {
                    BackColor = Color.FromArgb(0xFF, 0xFC, 0xFC, 0xFC);
                    label1.ForeColor = Color.FromArgb(0xFF, 0x6D, 0x6D, 0x6D);
                    label1.Text = GetNoPreviewMessage();
                    label1.AutoSize = true;
                    label1.TextAlign = ContentAlignment.TopCenter;
                    // A maximum width with zero height lets the auto-sized label wrap within the
                    // control's current width.
                    label1.MaximumSize = new Size(Width, 0);
                    return;
                }
                label1.Text = "";
                label1.SendToBack();
                pictureBox1.Image = _icon;
                _ratio = (pictureBox1.Image.Height / (double)pictureBox1.Image.Width);
            }
            catch
            {
                // Any failure, such as a damaged archive or image, only sets the label text; the
                // colours and wrapping of the no-image branch are not applied.
                label1.Text = GetNoPreviewMessage();
            }
        }

        private void HandleSizeChanged(object sender, EventArgs e)
        {
            if (_icon == null)
            {
                // Centres the message; when it is wider than the control it sits at the left edge
                // instead.
                label1.Top = Convert.ToInt32(Math.Floor(Height / 2d - label1.Height / 2d));
                label1.Left = Width < label1.Width ? 0 : Convert.ToInt32(Math.Floor(Width / 2d - label1.Width / 2d));
                label1.MaximumSize = new Size(Width, 0);
                return;
            }
            var height = Convert.ToInt32(Math.Floor(Width * _ratio));
            // Skips scaling when the width-fitted image would be under one pixel or taller than
            // the control; for example, ratio 0.5 with width 400 and height 150 gives 200, which
            // is over 150, so the previous image stays.
            if (height < 1 || height > Height)
            {
                return;
            }
            // Scales from the original _icon each time, so repeated resizes do not compound
            // quality loss.
            pictureBox1.Image = new Bitmap(_icon, Width, height);
            pictureBox1.Top = Convert.ToInt32(Math.Floor(Height / 2d - pictureBox1.Image.Height / 2d));
        }

        public static bool HasZipHeader(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            byte[] buffer = new byte[4];
            try
            {
                using (var src = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // A file shorter than four bytes leaves trailing zeros in the buffer, which
                    // fail the comparison below.
                    src.Read(buffer, 0, buffer.Length);
                    src.Close();
                }

                // Matches the ZIP local-file-header signature, "PK" followed by 03 04.
                return (buffer[0] == (byte)'P' && buffer[1] == (byte)'K' && buffer[2] == 0x03 && buffer[3] == 0x04);
            }
            catch (Exception)
            {
                // Unreadable or locked files are treated as not being ZIP files.
                return false;
            }
        }

        private Image ExtractImage(string filePath)
        {
            if (!HasZipHeader(filePath))
            {
                return null;
            }

            using (ZipArchive zip = ZipFile.OpenRead(filePath))
            {
                // When both entries exist, the JPEG is used.
                ZipArchiveEntry entry = zip.GetEntry("preview.jpg") ?? zip.GetEntry("preview.png");
                if (entry == null)
                {
                    return null;
                }

                // A bitmap reads its stream for as long as it lives, and the entry's stream closes
                // with the zip, so the bitmap gets a copy in memory.
                var image = new MemoryStream();
                using (Stream stream = entry.Open())
                {
                    stream.CopyTo(image);
                }
                return new Bitmap(image);
            }
        }

    }
}
