using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Keeps one material library file (a zip holding the Library.xml group tree, Textures\&lt;id&gt;.&lt;ext&gt;
    /// and Thumbnails\&lt;id&gt;.png) open between Load and Cleanup, and reads and writes it. Texture
    /// changes reach the file with the next Save, SaveArchive or Cleanup.
    /// </summary>
    public class MaterialLibraryArchiveManager
    {
        /// <summary>
        /// The entry holding the MaterialLibraryInformation of a backup (counts and whether cleanup
        /// may remove it).
        /// </summary>
        public static readonly string InformationEntryName = "Information.xml";

        public static int MaximumThumbnailWidth => Library.MaximumThumbnailWidth;

        public static int MaximumThumbnailHeight => Library.MaximumThumbnailHeight;

        #region Properties

        public string ArchiveFileName { get; private set; }

        public Library Library { get; private set; }

        public MaterialLibraryArchive Archive { get; private set; }

        #endregion

        #region Load, Save, Reset

        /// <summary>
        /// Opens the library file. A missing file is replaced by a new library at that location;
        /// an unreadable one leaves a new library in memory, which the next save writes.
        /// </summary>
        public MaterialLibraryArchiveLoadResult Load(string fileName)
        {
            Cleanup();

            if (!File.Exists(fileName))
            {
                Reset(fileName);
                return new MaterialLibraryArchiveLoadResult(fileName, MaterialLibraryArchiveLoadStatus.FileMissing);
            }

            ArchiveFileName = fileName;
            Archive = new MaterialLibraryArchive(fileName);

            try
            {
                Library = Library.GetLibrary(Archive.Reader);
                if (Library != null)
                {
                    return new MaterialLibraryArchiveLoadResult(fileName, MaterialLibraryArchiveLoadStatus.Success);
                }

                Library = new Library();
                return new MaterialLibraryArchiveLoadResult(fileName, MaterialLibraryArchiveLoadStatus.FileCorrupted);
            }
            catch (Exception e) when (e is InvalidDataException || e is XmlException || e is System.Runtime.Serialization.SerializationException)
            {
                Archive.Close();
                Library = new Library();
                return new MaterialLibraryArchiveLoadResult(fileName, MaterialLibraryArchiveLoadStatus.FileCorrupted, e);
            }
            catch (Exception e)
            {
                Archive.Close();
                Library = new Library();
                return new MaterialLibraryArchiveLoadResult(fileName, MaterialLibraryArchiveLoadStatus.Exception, e);
            }
        }

        /// <summary>
        /// Reads the group tree again from the file as last saved.
        /// </summary>
        public void Reload()
        {
            Library = Library.GetLibrary(Archive.Reader) ?? new Library();
        }

        /// <summary>
        /// Replaces the file at the location by a new library with the default tree.
        /// </summary>
        public void Reset(string location)
        {
            Cleanup();

            var folder = Path.GetDirectoryName(location);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            if (File.Exists(location))
            {
                File.Delete(location);
            }

            ArchiveFileName = location;
            Library = new Library();
            Archive = new MaterialLibraryArchive(location);
            Save();
        }

        /// <summary>
        /// Writes the group tree and every pending change to the file.
        /// </summary>
        public void Save()
        {
            WriteLibraryEntry(Archive.Writer, Library);
            Archive.Close();
        }

        /// <summary>
        /// Writes pending texture and thumbnail changes to the file.
        /// </summary>
        public void SaveArchive()
        {
            Archive?.Close();
        }

        /// <summary>
        /// Releases the file, writing pending changes to it.
        /// </summary>
        public void Cleanup()
        {
            Archive?.Dispose();
            Archive = null;
        }

        /// <summary>
        /// Writes the library into a new archive on the stream, with the textures and thumbnails of
        /// its materials taken from the given archive when there is one. The stream stays open.
        /// </summary>
        public static void Save(Stream stream, Library library, MaterialLibraryArchive archive = null)
        {
            using (var zipArchive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                WriteLibraryEntry(zipArchive, library);

                if (archive == null)
                {
                    return;
                }

                foreach (var materialId in library.Root.UniqueIds)
                {
                    var texture = GetTextureEntry(archive.Reader, materialId);
                    if (texture != null)
                    {
                        CopyEntry(zipArchive, texture, CompressionLevel.Optimal, texture.FullName);
                    }

                    var thumbnail = GetThumbnailEntry(archive.Reader, materialId);
                    if (thumbnail != null)
                    {
                        CopyEntry(zipArchive, thumbnail, CompressionLevel.NoCompression, thumbnail.FullName);
                    }
                }
            }
        }

        public static Library GetLibrary(ZipArchive archive)
        {
            return Library.GetLibrary(archive);
        }

        /// <summary>
        /// The library written as XML, with the namespace prefixes declared once on the root, as
        /// Library.Save writes it.
        /// </summary>
        private static void WriteLibraryEntry(ZipArchive zipArchive, Library library)
        {
            zipArchive.GetEntry(Library.LibraryEntryName)?.Delete();

            var serializer = Library.GetSerializer();
            var entry = zipArchive.CreateEntry(Library.LibraryEntryName, CompressionLevel.Optimal);
            using (var entryStream = entry.Open())
            using (var writer = XmlDictionaryWriter.CreateTextWriter(entryStream, Encoding.UTF8, false))
            {
                serializer.WriteStartObject(writer, library);
                writer.WriteAttributeString("xmlns", "a1", null, "http://quaneren.com/xml");
                writer.WriteAttributeString("xmlns", "a2", null, NestingXMLNamespaces.MATERIAL_TEMPLATE);
                serializer.WriteObjectContent(writer, library);
                serializer.WriteEndObject(writer);
            }
        }

        #endregion

        #region Entries

        private static string GetTextureEntryName(string materialId, string extension)
        {
            return Library.TexturesBaseEntryName + "\\" + materialId + extension;
        }

        private static string GetThumbnailEntryName(string materialId)
        {
            return Library.ThumbnailsBaseEntryName + "\\" + materialId + ".png";
        }

        private static bool IsTextureEntry(ZipArchiveEntry entry)
        {
            return entry.FullName.StartsWith(Library.TexturesBaseEntryName + "\\", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsThumbnailEntry(ZipArchiveEntry entry)
        {
            return entry.FullName.StartsWith(Library.ThumbnailsBaseEntryName + "\\", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The material id a texture or thumbnail entry belongs to.
        /// </summary>
        private static string GetMaterialId(ZipArchiveEntry entry)
        {
            return Path.GetFileNameWithoutExtension(entry.FullName.Substring(entry.FullName.IndexOf('\\') + 1));
        }

        public static ZipArchiveEntry GetTextureEntry(ZipArchive archive, string materialId)
        {
            return Library.GetTextureEntry(archive, materialId);
        }

        public static ZipArchiveEntry GetThumbnailEntry(ZipArchive archive, string materialId)
        {
            return Library.GetThumbnailEntry(archive, materialId);
        }

        private static byte[] ReadEntry(ZipArchiveEntry entry)
        {
            using (var entryStream = entry.Open())
            using (var buffer = new MemoryStream())
            {
                entryStream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static void WriteEntry(ZipArchive archive, string entryName, CompressionLevel compressionLevel, byte[] bytes)
        {
            archive.GetEntry(entryName)?.Delete();
            using (var entryStream = archive.CreateEntry(entryName, compressionLevel).Open())
            {
                entryStream.Write(bytes, 0, bytes.Length);
            }
        }

        private static void CopyEntry(ZipArchive destination, ZipArchiveEntry entry, CompressionLevel compressionLevel, string entryName)
        {
            WriteEntry(destination, entryName, compressionLevel, ReadEntry(entry));
        }

        /// <summary>
        /// Copies an entry of another archive into this one, under a new name when one is given.
        /// </summary>
        public static void CopyArchiveEntry(MaterialLibraryArchive archive, ZipArchiveEntry entry, CompressionLevel compressionLevel, string entryName = null)
        {
            CopyEntry(archive.Writer, entry, compressionLevel, entryName ?? entry.FullName);
        }

        #endregion

        #region Textures

        public int GetTextureCount()
        {
            return Archive.Reader.Entries.Count(IsTextureEntry);
        }

        public int GetThumbnailCount()
        {
            return Archive.Reader.Entries.Count(IsThumbnailEntry);
        }

        /// <summary>
        /// The texture's file bytes; null when the material has none.
        /// </summary>
        public byte[] GetTextureFileBytes(string materialId)
        {
            var entry = GetTextureEntry(Archive.Reader, materialId);
            return entry == null ? null : ReadEntry(entry);
        }

        /// <summary>
        /// The texture's extension including its dot; null when the material has none.
        /// </summary>
        public string GetTextureExtension(string materialId)
        {
            var entry = GetTextureEntry(Archive.Reader, materialId);
            return entry == null ? null : Path.GetExtension(entry.FullName);
        }

        /// <summary>
        /// The material's thumbnail; null when it has none or it cannot be decoded.
        /// </summary>
        public BitmapSource GetThumbnail(string materialId)
        {
            var entry = GetThumbnailEntry(Archive.Reader, materialId);
            if (entry == null)
            {
                return null;
            }

            using (var entryStream = new MemoryStream(ReadEntry(entry)))
            {
                return entryStream.LoadAsImage().Image;
            }
        }

        /// <summary>
        /// When the thumbnail was written, as text a client can keep and send back; empty without one.
        /// </summary>
        public string GetThumbnailLastWriteTime(string materialId)
        {
            var entry = GetThumbnailEntry(Archive.Reader, materialId);
            return entry == null ? string.Empty : entry.LastWriteTime.ToString("o", CultureInfo.InvariantCulture);
        }

        private static void RemoveTextureEntries(ZipArchive archive, string materialId)
        {
            GetTextureEntry(archive, materialId)?.Delete();
            GetThumbnailEntry(archive, materialId)?.Delete();
        }

        public void RemoveTexture(string materialId)
        {
            RemoveTextureEntries(Archive.Writer, materialId);
        }

        public void RemoveTextures(IEnumerable<string> materialIds)
        {
            foreach (var materialId in materialIds)
            {
                RemoveTextureEntries(Archive.Writer, materialId);
            }
        }

        /// <summary>
        /// Gives the destination material copies of the source's texture and thumbnail.
        /// </summary>
        public void CloneTexture(string sourceId, string destinationId)
        {
            var archive = Archive.Writer;
            var texture = GetTextureEntry(archive, sourceId);
            if (texture == null)
            {
                return;
            }

            var textureBytes = ReadEntry(texture);
            var thumbnail = GetThumbnailEntry(archive, sourceId);
            var thumbnailBytes = thumbnail == null ? null : ReadEntry(thumbnail);

            RemoveTextureEntries(archive, destinationId);
            WriteEntry(archive, GetTextureEntryName(destinationId, Path.GetExtension(texture.FullName)), CompressionLevel.Optimal, textureBytes);
            if (thumbnailBytes != null)
            {
                WriteEntry(archive, GetThumbnailEntryName(destinationId), CompressionLevel.NoCompression, thumbnailBytes);
            }
        }

        /// <summary>
        /// Replaces the texture of the old id by the image, stored under the new id with the given
        /// extension, and makes its thumbnail. A null image only removes the texture.
        /// </summary>
        public void UpdateTexture(string oldMaterialId, string newMaterialId, BitmapImage image, string fileExtension)
        {
            var archive = Archive.Writer;
            RemoveTextureEntries(archive, oldMaterialId);
            RemoveTextureEntries(archive, newMaterialId);

            if (image == null)
            {
                return;
            }

            WriteEntry(archive, GetTextureEntryName(newMaterialId, fileExtension), CompressionLevel.Optimal, GetImageFileBytes(image));
            WriteEntry(archive, GetThumbnailEntryName(newMaterialId), CompressionLevel.NoCompression, EncodeThumbnail(image));
        }

        /// <summary>
        /// Makes the thumbnail again from the texture; false when there is no texture or it cannot
        /// be decoded.
        /// </summary>
        public bool GenerateThumbnail(string materialId)
        {
            var archive = Archive.Writer;
            var texture = GetTextureEntry(archive, materialId);
            if (texture == null)
            {
                return false;
            }

            using (var textureStream = new MemoryStream(ReadEntry(texture)))
            {
                var result = textureStream.LoadAsImage();
                if (result.Image == null)
                {
                    return false;
                }

                WriteEntry(archive, GetThumbnailEntryName(materialId), CompressionLevel.NoCompression, EncodeThumbnail(result.Image));
                return true;
            }
        }

        /// <summary>
        /// The bytes of the file the image was decoded from; a PNG of the image when it has none.
        /// </summary>
        private static byte[] GetImageFileBytes(BitmapImage image)
        {
            if (image.StreamSource is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            if (image.UriSource != null && image.UriSource.IsFile)
            {
                return File.ReadAllBytes(image.UriSource.LocalPath);
            }

            return EncodePng(image);
        }

        /// <summary>
        /// The image scaled down to fit MaximumThumbnailWidth by MaximumThumbnailHeight, as PNG.
        /// </summary>
        private static byte[] EncodeThumbnail(BitmapSource image)
        {
            var scale = Math.Min(1.0, Math.Min(MaximumThumbnailWidth / (double) image.PixelWidth, MaximumThumbnailHeight / (double) image.PixelHeight));
            return EncodePng(scale < 1.0 ? new TransformedBitmap(image, new ScaleTransform(scale, scale)) : image);
        }

        private static byte[] EncodePng(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The colour helpers read 4 bytes per pixel in blue, green, red order.
        /// </summary>
        public static bool IsSupportedFormatForPredominantAlgorithm(BitmapSource image)
        {
            return image.Format == PixelFormats.Bgra32 || image.Format == PixelFormats.Bgr32 || image.Format == PixelFormats.Pbgra32;
        }

        #endregion

        #region Integrity

        /// <summary>
        /// Mends group parents, drops empty material references, gives blank or repeated material
        /// ids new ones, and removes repeated and orphaned textures and thumbnails.
        /// </summary>
        public MaterialLibraryIntegrityOptimizationReport OptimizeIntegrity(IProcessNotificationSource notificationSource)
        {
            var report = new MaterialLibraryIntegrityOptimizationReport(notificationSource);
            var root = Library.Root;
            report.InvalidGroupReferenceCount += RemoveEmptyGroupReferences(root);
            var groups = new[] { root }.Concat(root.GetAllGroups()).ToList();

            if (notificationSource != null)
            {
                notificationSource.MinimumProgressValue = 0;
                notificationSource.MaximumProgressValue = groups.Count;
                notificationSource.ProgressValue = 0;
            }

            var ids = new HashSet<string>();
            foreach (var group in groups)
            {
                if (report.IsCancellationRequested)
                {
                    return report;
                }

                for (var index = 0; index < group.Groups.Count; index++)
                {
                    var subgroup = group.Groups[index];
                    if (subgroup.Parent == group)
                    {
                        continue;
                    }

                    // ImportGroup sets the parent and appends; the first place is kept.
                    group.ImportGroup(subgroup);
                    group.Groups.RemoveAt(group.Groups.Count - 1);
                    report.InvalidGroupReferenceCount++;
                }

                report.InvalidMaterialReferenceCount += group.Materials.RemoveAll(t => t == null);
                foreach (var template in group.Materials.ToList())
                {
                    if (!string.IsNullOrWhiteSpace(template.MaterialId) && ids.Add(template.MaterialId))
                    {
                        continue;
                    }

                    var newTemplate = template.WithMaterialId(root.GetNewMaterialId());
                    group.ReplaceMaterial(template, newTemplate);
                    ids.Add(newTemplate.MaterialId);
                    report.InvalidMaterialIdentifierCount++;
                }

                if (notificationSource != null)
                {
                    notificationSource.ProgressValue++;
                }
            }

            // Texture names match ids without case, as Library.GetTextureEntry does.
            ids = new HashSet<string>(ids, StringComparer.OrdinalIgnoreCase);
            var archive = Archive.Writer;
            var seenTextures = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var seenThumbnails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in archive.Entries.ToList())
            {
                var isTexture = IsTextureEntry(entry);
                if (!isTexture && !IsThumbnailEntry(entry))
                {
                    continue;
                }

                var materialId = GetMaterialId(entry);
                if (!ids.Contains(materialId))
                {
                    entry.Delete();
                    if (isTexture) { report.OrphanedTextureCount++; } else { report.OrphanedThumbnailCount++; }
                    continue;
                }

                if (!(isTexture ? seenTextures : seenThumbnails).Add(materialId))
                {
                    entry.Delete();
                    if (isTexture) { report.DuplicateTextureCount++; } else { report.DuplicateThumbnailCount++; }
                }
            }

            return report;
        }

        private static int RemoveEmptyGroupReferences(MaterialGroup group)
        {
            var count = group.Groups.RemoveAll(g => g == null);
            foreach (var subgroup in group.Groups)
            {
                count += RemoveEmptyGroupReferences(subgroup);
            }

            return count;
        }

        #endregion

        #region Information

        /// <summary>
        /// The counts of a library file and whether cleanup may remove it: read from its
        /// information entry, else worked out from its content. Null when it cannot be read.
        /// </summary>
        public static MaterialLibraryInformation GetInformationFromArchive(string fileName)
        {
            try
            {
                using (var archive = new ZipArchive(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read), ZipArchiveMode.Read, false))
                {
                    return ReadInformation(archive);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static MaterialLibraryInformation ReadInformation(ZipArchive archive)
        {
            var entry = archive.GetEntry(InformationEntryName);
            if (entry != null)
            {
                using (var entryStream = entry.Open())
                {
                    var element = XElement.Load(entryStream);
                    var version = AtomicReader.ReadAsInteger(element.Attribute(MaterialLibraryInformationXml.Constants.Version)?.Value, () => 1, new AtomicErrorRecord());
                    return MaterialLibraryInformationXml.ObjectBuilder.BuildObject(element, version, null, new AtomicErrorRecord());
                }
            }

            var library = Library.GetLibrary(archive);
            if (library == null)
            {
                return null;
            }

            return new MaterialLibraryInformation(library.Root.TotalGroupCount, library.Root.TotalMaterialCount,
                archive.Entries.Count(IsTextureEntry), archive.Entries.Count(IsThumbnailEntry), MaterialLibraryInformation.IsRemovalAllowedDefault);
        }

        /// <summary>
        /// Records in the file whether cleanup may remove it (a locked backup may not).
        /// </summary>
        public static void ChangeRemovalState(string fileName, bool isRemovalAllowed)
        {
            using (var archive = new ZipArchive(new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None), ZipArchiveMode.Update, false))
            {
                var information = ReadInformation(archive);
                if (information == null)
                {
                    return;
                }

                information.IsRemovalAllowed = isRemovalAllowed;
                var element = MaterialLibraryInformationXml.ElementBuilder.BuildElement(MaterialLibraryInformationXml.Constants.Root, information, 1);
                WriteEntry(archive, InformationEntryName, CompressionLevel.Optimal, Encoding.UTF8.GetBytes(element.ToString()));
            }
        }

        #endregion
    }
}
