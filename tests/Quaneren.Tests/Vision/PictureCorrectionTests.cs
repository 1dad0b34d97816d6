/*
 * Writes a photo and an OpenCV calibration file into a temp folder, runs CorrectDistortedImage on
 * them and checks the corrected picture's size and where the piece lands. Another test reads a
 * transform stored in a project zip through a subclass that exposes the protected FileTransform. A
 * missing calibration must return -1 and write no output.
 */
using System;
using System.IO;
using System.IO.Compression;
using OpenCvSharp;
using Quaneren.Vision;
using Quaneren.Vision.Transforms;
using Xunit;

namespace Quaneren.Tests.Vision
{
    public class PictureCorrectionTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vision-" + Guid.NewGuid().ToString("N"));

        public PictureCorrectionTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        // A calibration without lens distortion whose deskew halves the picture and moves it 10 pixels right.
        private string WriteCalibration()
        {
            var path = Path.Combine(_folder, "calibration.yaml");
            // The camera matrix and zero distortion leave pixels where they are. The deskew matrix
            // maps (x, y) to (0.5x + 10, 0.5y), so (100, 100) goes to (60, 50) and (300, 200) goes
            // to (160, 100). The output size is width 220 by height 150.
            File.WriteAllText(path, string.Join("\n",
                "%YAML:1.0",
                "---",
                "camera_matrix: !!opencv-matrix",
                "   rows: 3",
                "   cols: 3",
                "   dt: d",
                "   data: [ 500., 0., 200., 0., 500., 150., 0., 0., 1. ]",
                "distortion_coefficients: !!opencv-matrix",
                "   rows: 5",
                "   cols: 1",
                "   dt: d",
                "   data: [ 0., 0., 0., 0., 0. ]",
                "deskew_matrix: !!opencv-matrix",
                "   rows: 3",
                "   cols: 3",
                "   dt: d",
                "   data: [ 0.5, 0., 10., 0., 0.5, 0., 0., 0., 1. ]",
                "deskewed_image_size: [ 220, 150 ]",
                ""));
            return path;
        }

        [Fact]
        public void CorrectedPictureIsUndistortedAndDeskewedToTheCalibratedSize()
        {
            var input = Path.Combine(_folder, "photo.jpg");
            var output = Path.Combine(_folder, "corrected.jpg");
            using (var photo = new Mat(300, 400, MatType.CV_8UC3, Scalar.White))
            {
                Cv2.Rectangle(photo, new Rect(100, 100, 200, 100), Scalar.Black, -1);
                Cv2.ImWrite(input, photo);
            }

            var result = VisionSystemUtility.Default.CorrectDistortedImage(WriteCalibration(), input, output, false);

            Assert.Equal(0, result);
            using (var corrected = Cv2.ImRead(output, ImreadModes.Grayscale))
            {
                Assert.Equal(220, corrected.Width);
                Assert.Equal(150, corrected.Height);
                // The piece from (100, 100) to (300, 200) lands at (60, 50) to (160, 100).
                Assert.True(corrected.At<byte>(75, 110) < 60);
                Assert.True(corrected.At<byte>(75, 40) > 200);
                Assert.True(corrected.At<byte>(120, 110) > 200);
            }
        }

        private sealed class ProjectTransformProvider : AffineTransformProvider
        {
            public ProjectTransformProvider(string projectFileName) : base(projectFileName, null) { }

            public Quaneren.Core.Geometry.ITransform2d Stored => FileTransform;
        }

        [Fact]
        public void TransformStoredInTheProjectArchiveIsRead()
        {
            var project = Path.Combine(_folder, "table.project");
            // The entry holds nine values, one per line. Read row by row, they are the matrix [2 0
            // 5; 0 2 7; 0 0 1].
            using (var zip = new ZipArchive(File.Create(project), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(VisionSystemConstants.SystemTransformFileName).Open()))
                foreach (var value in new[] { "2", "0", "5", "0", "2", "7", "0", "0", "1" })
                    writer.WriteLine(value);

            var stored = new ProjectTransformProvider(project).Stored;

            Assert.NotNull(stored);
            // (1, 1) goes to (2·1 + 5, 2·1 + 7) = (7, 9).
            var point = stored.Transform(1, 1);
            Assert.Equal(7, point.X, 9);
            Assert.Equal(9, point.Y, 9);
        }

        [Fact]
        public void CorrectionFailsWithAReadErrorWithoutACalibration()
        {
            var input = Path.Combine(_folder, "photo.jpg");
            // A small blank picture is enough, because the call fails before it corrects anything.
            using (var photo = new Mat(30, 40, MatType.CV_8UC3, Scalar.White))
                Cv2.ImWrite(input, photo);

            Assert.Equal(-1, VisionSystemUtility.Default.CorrectDistortedImage(Path.Combine(_folder, "none.yaml"), input, Path.Combine(_folder, "out.jpg"), false));
            Assert.False(File.Exists(Path.Combine(_folder, "out.jpg")));
        }
    }
}
