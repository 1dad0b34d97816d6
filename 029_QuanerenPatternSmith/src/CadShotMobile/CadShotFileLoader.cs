/*
 * Turns a zipped CadShot capture into a presentation project: ParseArchiveFiles imports each
 * .psxml entry, loads center.xml and extracts the photo to the preview folder, then
 * PrepareProjectPattern positions each pattern and attaches the photo. Location, bounds and ppi
 * are threaded from one PrepareProjectPattern call to the next through out parameters.
 * LoadCadShotImage reads only the photo and its ppi, and CleanCadShotMobileCache deletes the photo
 * that both loaders extract to the same derived path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Quaneren.Conversion;
using Quaneren.Conversion.Psxml;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Imaging;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.CadShotMobile
{
  public static class CadShotFileLoader {
    /// <summary>
    /// Returns null if the archive cannot be read, if parsing failed (ParseArchiveFiles has already
    /// shown an error) or if no pattern was imported; any other exception also yields null, with no
    /// message.
    /// </summary>
    public static PresentationProject LoadCadShotFile(string filePath, double materialLength, ImportLayers importLayers, MaterialGroup rootGroup) {
      var cadShotFileName = Path.GetFileNameWithoutExtension(filePath);
      var cadShotFileNameBitmap = Path.Combine(ApplicationContainer.CadShotMobilePreviewPath, cadShotFileName + ".jpg");
      try {
        using var streamResult = FileUtilities.CallabexOpenStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);
        using var inputArchive = new ZipArchive(streamResult.Stream);
        var entries = inputArchive.Entries;
        var patterns = new List<Pattern>();

        // The photo path comes back as an empty string if extracting the photo failed.
        if (!ParseArchiveFiles(entries, cadShotFileName, cadShotFileNameBitmap, out var projects, out var centerXml, out cadShotFileNameBitmap, materialLength, importLayers, rootGroup)) return null;
        if (projects.Count == 0) {
          UniformMessageBox.ShowInformation(Resources.NoPatternsInCadShotFile);
          return null;
        }
        // A value of 1 means no ppi has been read yet; PrepareProjectPattern reads ppi from
        // center.xml while the value is at most 1 and returns the value it used, so ppi is parsed
        // once and then reused.
        double lastPixelsPerInch = 1;
        GetBackgroundImageDimensions(cadShotFileNameBitmap, out var width, out var height);

        // The first project's first pattern seeds the side-by-side fallback layout, and only the
        // first project's materials, nests and tool references reach the result.
        var firstProject = projects.First().Key;
        var newLocation = firstProject.Patterns[0].Location;
        var newBounds = firstProject.Patterns[0].GetBounds();

        foreach (var pair in projects) {
          // Only the first pattern of each project is used; pair.Value is its zero-based index
          // into center.xml.
          patterns.Add(PrepareProjectPattern(pair.Key.Patterns[0], centerXml, lastPixelsPerInch, new Size(width, height), cadShotFileNameBitmap, pair.Value, newLocation, newBounds, out newLocation, out newBounds, out lastPixelsPerInch));
        }

        return new PresentationProject(patterns, firstProject.Materials, firstProject.Nests, firstProject.ToolReferences, Core.Project.SavedState.NotPersisted);
      }
      catch {
        return null;
      }
    }

    /// <summary>
    /// Shows a message for an empty or missing path before returning false.
    /// </summary>
    public static bool CheckPathValidity(string filePath) {
      if (string.IsNullOrEmpty(filePath)) {
        UniformMessageBox.ShowInformation(Resources.NoCadShotPathError);
        return false;
      }
      if (!File.Exists(filePath)) {
        UniformMessageBox.ShowError(Resources.FileDoesNotExistError);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Psxml entries become projects keyed to their pattern index, an entry whose name ends in
    /// center.xml is loaded as XML, and a root-level deskewed.jpg or &lt;name&gt;.jpg is extracted.
    /// Apart from a failed photo extraction, any exception, such as a badly named psxml, is logged,
    /// shown in a message box and returns false.
    /// </summary>
    private static bool ParseArchiveFiles(ReadOnlyCollection<ZipArchiveEntry> entries, string cadShotFileName,
      string initialBackgroundFilePath, out Dictionary<PresentationProject, int> projects, out XElement centerXml,
      out string backgroundFilePath, double materialLength, ImportLayers importLayers, MaterialGroup rootGroup) {

      projects = new Dictionary<PresentationProject, int>();
      backgroundFilePath = initialBackgroundFilePath;
      centerXml = null;

      try {
        foreach (var entry in entries) {
          if (FileUtilities.HasExtension(entry.FullName, ".psxml")) {
            var project = Importer.ImportPsxml(entry.Open(), materialLength, importLayers, rootGroup);
            if (project != null)
              projects.Add(project, GetPatternNumber(entry.FullName) - 1);
          }
          else if (entry.FullName.EndsWith("center.xml")) {
            centerXml = XElement.Load(entry.Open());
          }
          else if (entry.FullName.Equals("deskewed.jpg") || entry.FullName.Equals(cadShotFileName + ".jpg")) {
            try {
              // Deleting first keeps ExtractToFile from throwing on an existing target; if both
              // photo names are present, the entry later in the archive wins.
              FileUtilities.DeleteFileAndWait(backgroundFilePath);
              entry.ExtractToFile(backgroundFilePath);
            }
            catch {
              backgroundFilePath = "";
            }
          }
        }
        return true;
      }
      catch (Exception e) {
        Logger.LogException(ApplicationContainer.ExceptionsFile, e, WriteFileName, cadShotFileName);
        UniformMessageBox.ShowError(Resources.CadShotLoadError);
        return false;
      }
    }

    /// <summary>
    /// Folder and extension are ignored: a/shirt_3.psxml gives 3, which is stored as index 2, while
    /// my_shirt_3.psxml (three parts) or shirt_x.psxml throws ArgumentException.
    /// </summary>
    private static int GetPatternNumber(string fileName) {
      var parts = (Path.GetFileNameWithoutExtension(fileName) ?? "").Split('_');
      if (parts.Length != 2)
        throw new ArgumentException("Filename is in the wrong format.  The name structure is \"[name]_[number].psxml\".");

      if (!int.TryParse(parts[1], out var number))
        throw new ArgumentException("Filename needs to contain a number.");

      return number;
    }

    private static void WriteFileName(StreamWriter writer, string fileName) {
      writer.WriteLine("Attempted to load file:");
      writer.WriteLine(fileName);
    }

    private static void GetBackgroundImageDimensions(string filePath, out double width, out double height) {
      var result = filePath.LoadAsImage();
      if (result.Image != null) {
        width = result.Image.PixelWidth;
        height = result.Image.PixelHeight;
        return;
      }

      width = 0;
      height = 0;
    }

    private const string XXmlName = "x";
    private const string YXmlName = "y";
    private const string PpiXmlName = "ppi";

    /// <summary>
    /// With center.xml, the pattern moves to its x and y at patternXmlIndex and the photo is sized
    /// from its pixels and ppi; a missing center.xml or any parse or index error falls back to a
    /// left-to-right row. The location and bounds outputs change only in that fallback.
    /// </summary>
    private static Pattern PrepareProjectPattern(Pattern originalPattern, XContainer xml, double pixelsPerInch,
      Size size, string backgroundFilePath, int patternXmlIndex, Point2d previousLocation, RectangularBounds previousBounds,
      out Point2d newLocation, out RectangularBounds newBounds, out double newPixelsPerInch) {

      var pattern = originalPattern;
      var patternName = GetPatternName(patternXmlIndex + 1);
      try {
        if (xml == null)
          throw new Exception();

        var xPosition = double.Parse(xml.Descendants(XXmlName).ElementAt(patternXmlIndex).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        var yPosition = double.Parse(xml.Descendants(YXmlName).ElementAt(patternXmlIndex).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        var location = new Point2d(xPosition, yPosition);
        // 1 - 1 = 0 is below double.Epsilon, so a value of 1 or less reads the first ppi element;
        // larger values are kept.
        newPixelsPerInch = pixelsPerInch - 1 < double.Epsilon ? double.Parse(xml.Descendants(PpiXmlName).ElementAt(0).Value, NumberStyles.Float, CultureInfo.InvariantCulture) : pixelsPerInch;
        if (size.Width > double.Epsilon && size.Height > double.Epsilon) {
          // Example: a 3000 x 2000 pixel photo at 100 ppi spans 30 by 20, scaleX is 0.01 (always
          // 1/ppi), and with x = 50 and y = 40 its corner is at (35, 30), which centers the photo
          // on the pattern.
          var width = size.Width / newPixelsPerInch;
          var scaleX = width / size.Width;
          var photoLocationX = xPosition - width / 2;
          var height = size.Height / newPixelsPerInch;
          var photoLocationY = yPosition - height / 2;
          pattern = pattern.With(null, null, null, null, null, null, null, location: location, null, name: patternName,
                  null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                  Guid.NewGuid(), backgroundPhoto: new BackgroundPhoto(backgroundFilePath, true, scaleX, width, new Point2d(photoLocationX, photoLocationY)),
                  new Point2d(photoLocationX, photoLocationY))
                  .CenterEntities();
        }
        else {
          pattern = pattern.With(null, null, null, null, null, null, null, location: location, null, name: patternName,
                  null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                  Guid.NewGuid(), backgroundPhoto: new BackgroundPhoto(backgroundFilePath, true, 1, 1, new Point2d(0, 0)))
                  .CenterEntities();
        }

        newLocation = previousLocation;
        newBounds = previousBounds;
        return pattern;
      }
      catch {
        // Keeping the incoming ppi lets a later pattern try to read it again if the value was
        // still 1.
        newPixelsPerInch = pixelsPerInch;
        var bounds = pattern.GetBounds();
        // Example: a previous width of 10 and a current width of 6 move the location 8 to the
        // right; the first pattern is compared with its own bounds, so a width of 10 shifts it by
        // 10.
        newLocation = previousLocation + new Point2d((previousBounds.Width + bounds.Width) / 2, 0);
        newBounds = bounds;
        return pattern.With(null, null, null, null, null, null, null, location: newLocation, null, name: patternName,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            Guid.NewGuid(), backgroundPhoto: new BackgroundPhoto(backgroundFilePath, true, 1, 1, new Point2d(0, 0)))
          .CenterEntities();
      }
    }

    private static string GetPatternName(int count) {
      return string.Format("{0}{1}", Core.Properties.Resources.Pattern, count);
    }

    /// <summary>
    /// Uses the same preview-folder path rule as the loaders.
    /// </summary>
    public static void CleanCadShotMobileCache(string documentFileName) {
      var cadShotFileName = Path.GetFileNameWithoutExtension(documentFileName);
      var cadShotFileNameBitmap = Path.Combine(ApplicationContainer.CadShotMobilePreviewPath, cadShotFileName + ".jpg");

      FileUtilities.DeleteFile(cadShotFileNameBitmap);
    }
    /// <summary>
    /// A .jpg path is used as is, at unit scale. Otherwise the zip's deskewed.jpg is extracted,
    /// overwriting, to the preview folder; a readable first line in ppi.txt and a nonzero photo
    /// width give a scale of 1/ppi, otherwise BackgroundPhoto's defaults apply. Errors show a
    /// message and return false.
    /// </summary>
    public static bool LoadCadShotImage(string filePath, out BackgroundPhoto backgroundPhoto) {
      if (FileUtilities.HasJpgExtension(filePath)) {
        backgroundPhoto = new BackgroundPhoto(filePath, true, 1, 1, new Point2d(0, 0));
        return true;
      }

      backgroundPhoto = null;
      if (!FileUtilities.HasZipHeader(filePath)) {
        UniformMessageBox.ShowError(Resources.InvalidCadShotImageFileFormat);
        return false;
      }

      try {
        var cadShotFileName = Path.GetFileNameWithoutExtension(filePath);
        var cadShotFileNameBitmap = Path.Combine(ApplicationContainer.CadShotMobilePreviewPath, cadShotFileName + ".jpg");

        using var streamResult = FileUtilities.CallabexOpenStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);
        using var inputArchive = new ZipArchive(streamResult.Stream);
        var bgImage = inputArchive.GetEntry("deskewed.jpg");
        if (bgImage == null) {
          UniformMessageBox.ShowError(Resources.CadShotImageFileCorruptError);
          return false;
        }

        bgImage.ExtractToFile(cadShotFileNameBitmap, true);
        var ppi = inputArchive.GetEntry("ppi.txt");
        if (ppi != null) {
          using var ppiStream  = new StreamReader(ppi.Open());
          var ppiLine = ppiStream.ReadLine();
          // The ppi is parsed with the invariant culture, like center.xml; a value the writer
          // formatted with a decimal comma is then read with the current culture. A failed parse
          // keeps the default scale.
          if ((ppiLine != null) && (double.TryParse(ppiLine, NumberStyles.Float, CultureInfo.InvariantCulture, out var ppiValue)
              || double.TryParse(ppiLine, NumberStyles.Float, CultureInfo.CurrentCulture, out ppiValue)))
          {
            GetBackgroundImageDimensions(cadShotFileNameBitmap, out var backgroundWidth, out _);
            if (backgroundWidth > 0)
            {
              var width = backgroundWidth / ppiValue;
              var scale = width / backgroundWidth;
              backgroundPhoto = new BackgroundPhoto(cadShotFileNameBitmap, true, scale, width);
              return true;
            }
          }
        }
        backgroundPhoto = new BackgroundPhoto(cadShotFileNameBitmap);
        return true;
      }
      catch {
        UniformMessageBox.ShowError(Resources.CadShotImageFileCorruptError);
        return false;
      }
    }
  }
}
