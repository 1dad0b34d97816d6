using Quaneren.Conversion.Versioning;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core;
using Quaneren.Conversion.Properties;

namespace Quaneren.Conversion.Project
{
    /// <summary>Provides quick access to archived metadata</summary>
    public static class ArchiveUtility
    {
        /// <summary>Loads a bitmap image from the ZIP archive file</summary>
        /// <param name="filePath">The filename of the file containing a heat map as a ZIP archive</param>
        /// <param name="entryName">The name of the archive entry containing the bitmap data</param>
        /// <returns>The bitmap if found successfully; otherwise null</returns>
        public static ImageSource LoadImageFromArchive(string filePath, string entryName)
        {
            try
            {
                // The file is opened with FileShare.None, so while the image is read no other
                // process can write to it; the 3 and 100 arguments are passed through to
                // CallabexOpenStream.
                using (var fileOpenResult
                    = FileUtilities.CallabexOpenStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                    using (var archive = new ZipArchive(fileOpenResult.Stream))
                    {
                        var imageEntry = archive.GetEntry(entryName);
                        if (imageEntry == null)
                        {
                            return null;
                        }
                        using (var imageEntryStream = imageEntry.Open())
                        {
                            return imageEntryStream.LoadAsImage().Image;
                        }
                    }
            }
            catch
            {
                // Any failure, such as a missing file, a corrupt archive or undecodable image
                // data, is reported as null in the same way as a missing entry.
                return null;
            }
        }

        /// <summary>Save a bitmap source to an archive entry</summary>
        /// <param name="archive">The archive in which to save the bitmap data</param>
        /// <param name="entryName">The name of the archive entry in which to save the bitmap data</param>
        /// <param name="bitmapSource">The bitmap data to be saved</param>
        public static void SaveBitmapToArchive(ZipArchive archive, string entryName, BitmapSource bitmapSource)
        {
            // A null bitmap leaves the archive as it is and does not delete any existing entry.
            if (bitmapSource == null)
            {
                return;
            }
            try
            {
                // Delete if necessary
                if (archive.Mode == ZipArchiveMode.Update)
                {
                    var entry = archive.GetEntry(entryName);
                    // An Update-mode archive can hold two entries with the same name, so any
                    // existing entry is removed first; otherwise the old image could still be the
                    // one that is read back.
                    entry?.Delete();
                }

                // Render the PNG to a memory buffer
                using (var memoryStream = new MemoryStream())
                {
                    // The image is encoded into memory first, so an encoder failure happens before
                    // any entry is created and leaves no half-written entry in the archive.
                    var pngEncoder = new PngBitmapEncoder {Frames = {BitmapFrame.Create(bitmapSource)}};
                    pngEncoder.Save(memoryStream);
                    // The stream is rewound because encoding leaves the position at the end, and
                    // CopyTo would otherwise copy nothing.
                    memoryStream.Position = 0;

                    // Copy the memory buffer into the archive entry
                    using (var entryStream = archive.CreateEntry(entryName, CompressionLevel.NoCompression).Open())
                    {
                        memoryStream.CopyTo(entryStream);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore any errors - don't update
            }
        }

        /// <summary>Update the rendered project image in the archive at the specified filename</summary>
        /// <param name="project">The project to be rendered</param>
        /// <param name="toolCollectionSource">The tool collection source (may be null)</param>
        /// <param name="nestSettings">NEST planning settings (required if using the nested XPOS projection strategy; may be null otherwise)</param>
        /// <param name="fileName">The filename to be updated</param>
        /// <param name="entryName">The archive entry name holding the rendered project data</param>
        /// <param name="imageSize">The desired size of the image to render</param>
        /// <returns>True if successful else False</returns>
        public static bool RenderProjectToArchive(
            PresentationProject project, IToolCollectionSource toolCollectionSource, INestSettings nestSettings, string fileName, string entryName, Size imageSize)
        {
            try
            {
                // The image is rendered before the archive is opened, so a rendering failure never
                // touches the file.
                var bitmapSource = ProjectUtilities.GetBitmapSource(project, imageSize, toolCollectionSource, nestSettings);

                using (var archive = ZipFile.Open(fileName, ZipArchiveMode.Update))
                {
                    SaveBitmapToArchive(archive, entryName, bitmapSource);
                }
                // True only means that no exception escaped; SaveBitmapToArchive swallows its own
                // errors, so a failed image write can still return true.
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>Writes the Quaneren version (<see cref="VersioningXmlConstants.Root"/>) information
        /// in the purpose of saving to disk, so people viewing later know what version wrote the file.</summary>
        /// <param name="stream">Writeable stream to zip project file where version will be written.</param>
        public static void WriteVersionInfoToArchive(Stream stream)
        {
            var rootElement = new XElement(VersioningXmlConstants.Root);

            // GetEntryAssembly can return null when called from unmanaged code, and in that case
            // the root element is written without version information.
            var assemblyName = Assembly.GetEntryAssembly()?.GetName();
            if (assemblyName != null)
            {
                rootElement.AddVersionInfoToElement(assemblyName);
            }

            var document = new XDocument(rootElement);
            // The document is written at the stream's current position, and the stream is left
            // open for the caller to dispose.
            document.Save(stream);
        }

        /// <summary>Handle project save exceptions by logging and showing an error dialog to notify the user</summary>
        /// <param name="fileName">The name of the file that was to be saved in case of exception</param>
        /// <param name="logFileName">The filename where the exception should get logged</param>
        /// <param name="e">The exception that was thrown</param>
        /// <param name="isExport">True if this was an export rather than a save</param>
        public static void ReportSaveException(string fileName, string logFileName, Exception e, bool isExport)
        {
            // The save callback is private, but the load callback is public, so other code can
            // reuse the load message format.
            Logger.LogException(logFileName, e, CollectFileSaveFailureInfo, fileName);

            // The same report format is used for both actions, and only the action word changes
            // between saving and exporting.
            var action = isExport
                       ? Resources.ExportingAction
                       : Resources.SavingAction;
            // The format string uses the invariant culture, but the action text and the resource
            // format come from localized resources.
            UniformMessageBox.ShowError(
                string.Format(CultureInfo.InvariantCulture, Resources.FileExceptionReport, action, e.Message),
                MessageBoxButton.OK);
        }

        /// <summary>Handle project load exceptions by logging and showing an error dialog to notify the user</summary>
        /// <param name="fileName">The name of the file that was to be loaded in case of exception</param>
        /// <param name="logFileName">The filename where the exception should get logged</param>
        /// <param name="e">The exception that was thrown</param>
        /// <param name="isImport">True if this was an import rather than a load, otherwise false.</param>
        public static void ReportLoadException(string fileName, string logFileName, Exception e, bool isImport)
        {
            Logger.LogException(logFileName, e, CollectFileLoadFailureInfo, fileName);

            var action = isImport ? Resources.ImportingAction : Resources.LoadingAction;
            UniformMessageBox.ShowError(
                string.Format(CultureInfo.InvariantCulture, Resources.FileExceptionReport, action, e.Message),
                MessageBoxButton.OK);
        }

        /// <summary>Collect some information about the exception related to loading the project</summary>
        /// <param name="writer">An output stream writer</param>
        /// <param name="fileName">The name of the file that was to be loaded</param>
        public static void CollectFileLoadFailureInfo(StreamWriter writer, string fileName)
        {
            writer.WriteLine(@"Attempted to load file:");
            writer.WriteLine(@"   {0}", fileName);
        }

        /// <summary>Collect some information about the exception related to saving the project</summary>
        /// <param name="writer">An output stream writer</param>
        /// <param name="fileName">The name of the file that was to be saved</param>
        private static void CollectFileSaveFailureInfo(StreamWriter writer, string fileName)
        {
            writer.WriteLine(@"Attempted to save file:");
            writer.WriteLine(@"   {0}", fileName);
        }
    }
}
