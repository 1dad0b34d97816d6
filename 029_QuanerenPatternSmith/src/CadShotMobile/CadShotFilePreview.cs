/*
 * Builds the summary shown for one capture file: a preview image, the number of .psxml entries,
 * and the creation time formatted in the current culture. Both archive reads catch every exception
 * and return null or 0, so a damaged archive gives an empty preview or a zero count instead of
 * throwing.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Imaging;

namespace Quaneren.PatternSmith.CadShotMobile
{
  public class CadShotFilePreview
  {
    public CadShotFilePreview(string fileName)
    {
      PreviewSource = ExtractPreviewImage(fileName);
      Patterns = GetCadShotFilePsxmlCount(fileName);
      var fi = new FileInfo(fileName);
      CreationDate = fi.CreationTime.ToShortDateString() + " " + fi.CreationTime.ToShortTimeString();
    }

    public string CreationDate { get; }

    public int Patterns { get; }

    public ImageSource PreviewSource { get; }

    /// <summary>
    /// The extension picks the source: a .jpg is decoded to learn its size and then reloaded
    /// scaled, a .cadshotimage yields its deskewed.jpg, and any other file is read as a zip holding
    /// preview.jpg, falling back to preview.png.
    /// </summary>
    static ImageSource ExtractPreviewImage(string fileName)
    {
      try
      {
        if (FileUtilities.HasJpgExtension(fileName))
        {
          using var imgResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);
          var imageDecoder = BitmapDecoder.Create(imgResult.Stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
          return LoadResizedImageFromStream(imgResult.Stream, imageDecoder.Frames[0].PixelWidth, imageDecoder.Frames[0].PixelHeight);
        }

        if (FileUtilities.HasExtension(fileName, ".cadshotimage"))
        {
          using var fileResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);

          using var inputArchive = new ZipArchive(fileResult.Stream);
          var entry = inputArchive.GetEntry("deskewed.jpg");
          if (entry == null)
            return null;

          using var imgStream = entry.Open();
          return imgStream.LoadAsImage().Image;
        }

        using var bitmapResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);

        using var imageArchive = new ZipArchive(bitmapResult.Stream);

        var imageEntry = imageArchive.GetEntry("preview.jpg") ?? imageArchive.GetEntry("preview.png");

        if (imageEntry == null)
          return null;

        using var stream = imageEntry.Open();
        return stream.LoadAsImage().Image;
      }
      catch {
        return null;
      }
    }

    static ImageSource LoadResizedImageFromStream(Stream source, int width, int height) {
      // Rewinds because the decoder that supplied the pixel size has already read the stream.
      // Height is fixed at 411 and width follows the aspect ratio: 3000 x 2000 gives 1.5 x 411 =
      // 616.5, truncated to 616.
      source.Position = 0;
      const int height_dip = 411;
      var ratio = width / (float)height;
      var width_dip = (int)(ratio * height_dip);
      return source.LoadAsImage(null, null, image =>
      {
        image.DecodePixelHeight = height_dip;
        image.DecodePixelWidth = width_dip;
      }).Image;
    }

    /// <summary>
    /// Counts only for .cadshot files; entries are matched by Name, so psxml files in subfolders
    /// count too.
    /// </summary>
    static int GetCadShotFilePsxmlCount(string fileName)
    {
      if (!FileUtilities.HasExtension(fileName, ".cadshot")) return 0;

      try
      {
        using var fileResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true);

        using var inputArchive = new ZipArchive(fileResult.Stream);
        return inputArchive.Entries.Count(e => FileUtilities.HasExtension(e.Name, ".psxml"));
      }
      catch {
        return 0;
      }
    }
  }
}
