/*
 * Drives the preview image handler through PreviewHandlerHost on zip files written into a per-test
 * folder, then reads the resulting control's PictureBox image and Label text. One test checks that
 * a preview image is shown, with preview.jpg chosen over preview.png. The other checks that a zip
 * without images and a non-zip file both show the no-preview message. Each instance first makes
 * sure an X display exists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Quaneren.PreviewHandler;
using SharpShell.SharpPreviewHandler;
using Xunit;

namespace Quaneren.Tests.SmallPrograms
{
    public class PreviewHandlerTests : IDisposable
    {
        /// <summary>
        /// Serializes EnsureDisplay so only the first caller starts Xvfb; later callers find
        /// DISPLAY set and return early.
        /// </summary>
        private static readonly object DisplayLock = new object();
        private static Process _xvfb;

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "QuanerenPreviewHandlerTests-" + Guid.NewGuid().ToString("N"));

        public PreviewHandlerTests()
        {
            EnsureDisplay();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// WinForms under Mono needs an X display: without one, a virtual one is started for this
        /// test run and stopped when the run ends.
        /// </summary>
        private static void EnsureDisplay()
        {
            lock (DisplayLock)
            {
                // Only Unix without a DISPLAY needs a virtual server; on Windows, or with a
                // display already set, nothing is started.
                if (Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    return;
                }

                // The shell stops Xvfb once this process has gone and its input is closed.
                _xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb -displayfd 1 -nolisten tcp 2>/dev/null & cat >/dev/null; kill $!\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true
                });
                // With -displayfd 1, Xvfb prints the display number it picked on standard output;
                // it is read once and prefixed with a colon, so 99 becomes ":99".
                Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
            }
        }

        /// <summary>
        /// Writes a zip like the product's files, with a text entry and the given images.
        /// </summary>
        private string WriteZip(string name, params (string entry, int width, int height, ImageFormat format)[] images)
        {
            string path = Path.Combine(_folder, name);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Every zip gets a Project.xml entry, so it resembles a product file even when no
                // image is given.
                using (var writer = new StreamWriter(zip.CreateEntry("Project.xml").Open()))
                {
                    writer.Write("<Project />");
                }

                foreach (var image in images)
                {
                    // The tests identify each image only by the size it is saved with.
                    using (var bitmap = new Bitmap(image.width, image.height))
                    using (Stream stream = zip.CreateEntry(image.entry).Open())
                    {
                        bitmap.Save(stream, image.format);
                    }
                }
            }
            return path;
        }

        private static PreviewHandlerControl Preview(string path) =>
            PreviewHandlerHost.Preview(typeof(PreviewImageHandler), path);

        /// <summary>
        /// Single requires exactly one PictureBox in the control; ShownMessage requires the same
        /// for its Label.
        /// </summary>
        private static Image ShownImage(Control control) =>
            control.Controls.OfType<PictureBox>().Single().Image;

        private static string ShownMessage(Control control) =>
            control.Controls.OfType<Label>().Single().Text;

        [Fact]
        public void ThePreviewImageInTheZipIsShownTheJpegBeforeThePng()
        {
            using (PreviewHandlerControl project = Preview(WriteZip("pattern.project", ("preview.png", 40, 20, ImageFormat.Png))))
            {
                // 40 by 20 is the only image in the zip; with an image shown, the label text is
                // empty.
                Assert.Equal(new Size(40, 20), ShownImage(project).Size);
                Assert.Equal("", ShownMessage(project));
            }

            using (PreviewHandlerControl cadShot = Preview(WriteZip("photo.CadShot",
                       ("preview.png", 40, 20, ImageFormat.Png), ("preview.jpg", 30, 60, ImageFormat.Jpeg))))
            {
                // 30 by 60 is the JPEG's size, so the JPEG wins although the PNG entry was written
                // first.
                Assert.Equal(new Size(30, 60), ShownImage(cadShot).Size);
            }
        }

        [Fact]
        public void AZipWithoutPreviewOrAFileThatIsNoZipShowsTheNoPreviewMessage()
        {
            string notAZip = Path.Combine(_folder, "broken.hideshot");
            File.WriteAllText(notAZip, "no zip");

            // A zip holding only Project.xml and a plain text file must both end at the same
            // no-preview message.
            foreach (string path in new[] { WriteZip("empty.templates"), notAZip })
            {
                using (PreviewHandlerControl control = Preview(path))
                {
                    Assert.Null(ShownImage(control));
                    Assert.Equal("No preview available", ShownMessage(control));
                }
            }
        }
    }
}
