using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using OpenCvSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Settings;
using Quaneren.Conversion;
using Quaneren.Conversion.Psxml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Vision;
using Quaneren.Vision.Calibration.Screens;
using Quaneren.Vision.OpenCVUtilities;
using Quaneren.Vision.Settings;
using Xunit;
using Point2d = Quaneren.Core.Geometry.Point2d;
using RectangularBounds = Quaneren.Core.Geometry.RectangularBounds;

namespace Quaneren.Tests.Vision
{
    /// <summary>
    /// The native engine's outline finding and calibration, called as the CadShot editor and the
    /// calibration wizard call them, their files read back as the program reads them.
    /// </summary>
    public class VisionEngineTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vision-" + Guid.NewGuid().ToString("N"));

        public VisionEngineTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        // The poly's points as the PSXML reader takes them.
        private static List<Point2d> ReadOutline(string psxmlFile, out XmlElement notch)
        {
            var document = new XmlDocument();
            document.Load(psxmlFile);
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("p", "http://quaneren.biz/psxml");
            var poly = (XmlElement)document.SelectSingleNode("/p:project/p:pattern/p:poly", names);
            notch = (XmlElement)poly.SelectSingleNode("p:e/p:notch", names);
            var points = new List<Point2d>();
            new PsxmlVectorReader(new DomReader(names, null)).GetChildren(poly, points);
            return points;
        }

        // At 50 ppi on a white table: a dark 3 x 2 inch rectangle, with a V notch in its
        // top edge, and a grey L of 3 x 4.8 inches; the engine run on it with the editor's
        // defaults: sensitivity 5 (25 to the engine), quarter-inch notches, 0.2 and 0.5 inch minimums.
        // The photo and the engine's files go to the test's folder unless given.
        private int FindMarkedPieces(string photo = null, string engineFolder = null)
        {
            photo = photo ?? Path.Combine(_folder, "photo.png");
            using (var image = new Mat(400, 600, MatType.CV_8UC3, Scalar.White))
            {
                Cv2.Rectangle(image, new Rect(100, 100, 150, 100), Scalar.Black, -1);
                Cv2.FillPoly(image, new[] { new[] { new Point(350, 80), new Point(500, 80), new Point(500, 180), new Point(420, 180), new Point(420, 320), new Point(350, 320) } }, new Scalar(60, 60, 60));
                Cv2.FillConvexPoly(image, new[] { new Point(167, 99), new Point(183, 99), new Point(175, 112) }, Scalar.White);
                Cv2.ImWrite(photo, image);
            }
            return VisionSystemUtility.FindPerimeter(photo, VisionSystemUtility.FormatFolderPath(engineFolder ?? _folder), "pattern", 50, 25,
                0.25, 0.25, 0.2, 0.5, 30, 30, 2, new double[] { 175, 150, 380, 250 }, 0, new double[0]);
        }

        [Fact]
        public void FoundOutlinesAreWrittenAroundTheMarkedPiecesWithTheirCentresAndNotches()
        {
            var result = FindMarkedPieces();

            Assert.Equal(0, result);
            Assert.True(File.Exists(Path.Combine(_folder, "preview.png")));
            var center = XElement.Load(Path.Combine(_folder, "center.xml"));
            Assert.Equal("50.000000", center.Descendants("ppi").Single().Value);
            var xs = center.Descendants("x").Select(e => double.Parse(e.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            var ys = center.Descendants("y").Select(e => double.Parse(e.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Centres in inches from the lower left corner: (175, 150) and (425, 200) pixels.
            Assert.Equal(3.49, xs[0], 2);
            Assert.Equal(5.01, ys[0], 2);
            Assert.Equal(8.5, xs[1], 2);
            Assert.Equal(4.0, ys[1], 2);

            // The rectangle comes back as its four corners, closed, around its centre; the notch is cut
            // out and recorded where it was, in the middle of the top edge.
            var rectangle = ReadOutline(Path.Combine(_folder, "pattern_1.psxml"), out var notch);
            Assert.Equal(5, rectangle.Count);
            Assert.Equal(rectangle[0], rectangle[4]);
            Assert.Equal(2.98, rectangle.Max(p => p.X) - rectangle.Min(p => p.X), 2);
            Assert.Equal(0.99, rectangle.Max(p => p.Y), 2);
            var scalars = notch.ChildNodes.Cast<XmlElement>().ToDictionary(e => e.GetAttribute("n"), e => double.Parse(e.GetAttribute("d"), System.Globalization.CultureInfo.InvariantCulture));
            Assert.InRange(scalars["depth"], 0.2, 0.3);
            var left = scalars["dist"];
            var notchPoint = rectangle[0];
            for (var i = 0; left > 0; i++)
            {
                var length = rectangle[i].DistanceTo(rectangle[i + 1]);
                var step = Math.Min(left, length);
                notchPoint = rectangle[i] + (rectangle[i + 1] - rectangle[i]) * (step / length);
                left -= step;
            }
            Assert.Equal(0.01, notchPoint.X, 1);
            Assert.Equal(0.99, notchPoint.Y, 2);

            var l = ReadOutline(Path.Combine(_folder, "pattern_2.psxml"), out notch);
            Assert.Equal(7, l.Count);
            Assert.Null(notch);
            Assert.Equal(3, l.Max(p => p.X) - l.Min(p => p.X), 2);
            Assert.Equal(4.8, l.Max(p => p.Y) - l.Min(p => p.Y), 2);
        }

        [Fact]
        public void CadShotOutputOfTheFoundOutlinesReadsBack()
        {
            // As the editor does it: the engine run on the output image into its emptied folder, the
            // outlines loaded as LoadFoundPerimeters loads them, then the CadShot output (the writer
            // and its index entries are internal to the program).
            foreach (var file in Directory.GetFiles(ApplicationContainer.EnginePath))
                File.Delete(file);
            Assert.Equal(0, FindMarkedPieces(ApplicationContainer.OutputImagePath, ApplicationContainer.EnginePath));
            // The tools the editor's tool source gives on a new machine (saving them needs WPF).
            var importLayers = new ImportLayers(new ToolCollection(ToolCollectionFileSource.CreateDefaultTools()));
            var patterns = new List<Pattern>();
            var infoType = typeof(ApplicationContainer).Assembly.GetType("Quaneren.CadShotVision.IO.OriginalPatternInfo");
            var indexMap = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(Guid), infoType));
            foreach (var index in new[] { 1, 2 })
            {
                using (var stream = File.OpenRead(Path.Combine(ApplicationContainer.EnginePath, $"pattern_{index}.psxml")))
                    patterns.Add(Importer.ImportPsxml(stream, 1, importLayers, new Library().Root).Patterns.Single());
                indexMap.Add(patterns.Last().PersistentId, Activator.CreateInstance(infoType, BindingFlags.Instance | BindingFlags.Public, null,
                    new object[] { index - 1, patterns.Last().GetCenter() }, null));
            }
            var cadShot = Path.Combine(_folder, "pieces.cadshot");

            typeof(ApplicationContainer).Assembly.GetType("Quaneren.CadShotVision.IO.CadShot.CadShotWriter")
                .GetMethod("WriteCadShotFile", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { cadShot, patterns, indexMap });

            // Read back as PatternSmith reads a CadShot file: each pattern entry through the PSXML importer.
            using (var archive = ZipFile.OpenRead(cadShot))
            {
                Assert.Equal(2, XElement.Load(archive.GetEntry("center.xml").Open()).Descendants("x").Count());
                Assert.NotNull(archive.GetEntry("deskewed.jpg"));
                var read = new[] { 1, 2 }.Select(i => Importer.ImportPsxml(archive.GetEntry($"pattern_{i}.psxml").Open(), 1, importLayers, new Library().Root)
                    .Patterns.Single().GetBounds()).ToArray();
                Assert.Equal(2.98, read[0].Width, 1);
                Assert.Equal(1.98, read[0].Height, 1);
                Assert.Equal(3, read[1].Width, 1);
                Assert.Equal(4.8, read[1].Height, 1);
            }
        }

        private static double[,] Multiply(double[,] left, double[,] right)
        {
            var product = new double[3, 3];
            for (var i = 0; i < 3; i++)
                for (var j = 0; j < 3; j++)
                    for (var k = 0; k < 3; k++)
                        product[i, j] += left[i, k] * right[k, j];
            return product;
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(12, 0)]
        [InlineData(-8, 10)]
        public void CalibrationFromACircleMatDeskewsThePhotoToTheTableAtTheAskedResolution(double tiltX, double tiltY)
        {
            // A white mat of 8 x 6 black circles an inch apart, drawn at 50 pixels per inch with an
            // inch of margin, photographed by an 800 x 600 pinhole camera (focal length 700) from 12
            // inches, tilted by the given degrees.
            using var mat = new Mat(350, 450, MatType.CV_8UC3, Scalar.White);
            for (var row = 0; row < 6; row++)
                for (var column = 0; column < 8; column++)
                    Cv2.Circle(mat, new Point(50 + column * 50, 50 + row * 50), 12, Scalar.Black, -1);
            double a = tiltX * Math.PI / 180, b = tiltY * Math.PI / 180;
            var rotation = Multiply(new[,] { { 1, 0, 0 }, { 0, Math.Cos(a), -Math.Sin(a) }, { 0, Math.Sin(a), Math.Cos(a) } },
                new[,] { { Math.Cos(b), 0, Math.Sin(b) }, { 0, 1, 0 }, { -Math.Sin(b), 0, Math.Cos(b) } });
            // The mat's middle circle, at (3.5, 2.5) inches, lies 12 inches straight ahead.
            var pose = new double[3, 3];
            for (var i = 0; i < 3; i++)
            {
                pose[i, 0] = rotation[i, 0];
                pose[i, 1] = rotation[i, 1];
                pose[i, 2] = (i == 2 ? 12 : 0) - rotation[i, 0] * 3.5 - rotation[i, 1] * 2.5;
            }
            var rasterToPhoto = Multiply(Multiply(new double[,] { { 700, 0, 400 }, { 0, 700, 300 }, { 0, 0, 1 } }, pose),
                new[,] { { 0.02, 0, -1 }, { 0, 0.02, -1 }, { 0, 0, 1 } });
            var photo = Path.Combine(_folder, "calibration.jpg");
            using (var picture = new Mat())
            {
                Cv2.WarpPerspective(mat, picture, Mat.FromArray(rasterToPhoto), new Size(800, 600), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.White);
                Cv2.ImWrite(photo, picture);
            }
            var calibration = Path.Combine(_folder, "calibration.yaml");

            Assert.Equal(0, VisionSystemUtility.CalibrateCamera(8, 6, 7, 5, false, photo, calibration, 40, 0, null));

            Assert.Equal(YamlValidationResult.Success, YamlValidation.ValidateFile(calibration, false));
            var corrected = Path.Combine(_folder, "corrected.jpg");
            Assert.Equal(0, VisionSystemUtility.Default.CorrectDistortedImage(calibration, photo, corrected, false));
            using (var deskewed = Cv2.ImRead(corrected, ImreadModes.Grayscale))
            {
                Assert.True(Cv2.FindCirclesGrid(deskewed, new Size(8, 6), out Point2f[] centres, FindCirclesGridFlags.SymmetricGrid));
                // Level rows of circles 40 pixels (an inch) apart, in both directions.
                for (var row = 0; row < 6; row++)
                    for (var column = 0; column < 8; column++)
                    {
                        var centre = centres[row * 8 + column];
                        if (column > 0)
                        {
                            Assert.InRange(Math.Abs(centre.X - centres[row * 8 + column - 1].X), 39, 41);
                            Assert.InRange(Math.Abs(centre.Y - centres[row * 8 + column - 1].Y), 0, 1);
                        }
                        if (row > 0)
                            Assert.InRange(Math.Abs(centre.Y - centres[(row - 1) * 8 + column].Y), 39, 41);
                    }
            }
        }

        [Fact]
        public void PdfOutputIsCentredOnThePageAndDrawsShapesInTheirBounds()
        {
            // As the editor's PDF output does it (the writer is internal to the program): the
            // pattern is scaled to fit its page and centred on it, its entities left in page points.
            var pattern = new Pattern(new Entity[]
            {
                new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(10, 20), new Point2d(30, 20)),
                new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(30, 20), new Point2d(30, 30))
            });
            var pdf = Path.Combine(_folder, "pieces.pdf");
            var program = typeof(ApplicationContainer).Assembly;

            program.GetType("Quaneren.CadShotVision.IO.Pdf.PdfWriter").GetMethod("WritePdf").Invoke(null, new object[] { pdf, new[] { pattern } });

            var page = PdfReader.Open(pdf, PdfDocumentOpenMode.Import).Pages[0];
            var points = pattern.Entities.OfType<LineEntity>().SelectMany(l => new[] { l.A, l.B }).ToList();
            Assert.Equal(page.Width.Point / 2, (points.Min(p => p.X) + points.Max(p => p.X)) / 2, 3);
            Assert.Equal(page.Height.Point / 2, (points.Min(p => p.Y) + points.Max(p => p.Y)) / 2, 3);

            // Rectangles, ellipses and arcs are drawn in the rectangle their bounds cover.
            var toXRect = program.GetType("Quaneren.CadShotVision.IO.Pdf.PdfExtensions").GetMethod("ToXRect", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(new XRect(1, 2, 3, 6), (XRect)toXRect.Invoke(null, new object[] { new RectangularBounds(new Point2d(1, 2), new Point2d(4, 8)) }));
        }

        [Fact]
        public void MatWidthTypedWithADecimalCommaIsStoredAsTyped()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var settings = new VisionSystemSettings();
            var screen = new MatInfoScreen(null, new CadShotCalibrationDataSource(settings, _folder, false));
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                screen.CalibrationMatWidth = "12,5";
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(12.5, settings.CalibrationMatWidth, 9);
        }
    }
}
