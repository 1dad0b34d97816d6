/*
 * Moves HideShot nest images between three places: a cache folder of .jpg files named by nest id,
 * the HideShot folder inside a zipped project file, and a single temp image file.
 * MoveCachedImagesToArchive and TransferImages write into an archive that is being built.
 * MoveArchiveImagesToCache reads an archive back into the cache and registers each extracted file
 * with the nest editor's image provider. Only images the provider reports having are written to an
 * archive.
 */
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core.Data;
using Plugin.HideShot;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Quaneren.PatternSmith.Plugins
{
    public static class HideShotUtilities
    {
        //get the cached images associated with the specified project 
        public static IReadOnlyList<FileInfo> GetCachedImages(IProjectFileSource source)
        {
            DirectoryInfo dir = new DirectoryInfo(HideShotConstants.PlugInDataPath);
            if (!dir.Exists) 
                return new List<FileInfo>();
            // A file qualifies only if it has a .jpg extension and its name without the extension
            // equals PersistentId.ToString() of some nest in the project, using ordinal,
            // case-sensitive string equality. Every other file in the folder is ignored.
            return dir.GetFiles().Where(f => FileUtilities.HasJpgExtension(f.Name) && source.Project.Nests.Any(n => n.PersistentId.ToString() == Path.GetFileNameWithoutExtension(f.Name)))
                                 .ToList();
        }

        //delete all cached files 
        public static void CleanCache()
        {
            // Unlike GetCachedImages, this removes every .jpg in the plugin folder, whatever
            // project it belongs to.
            foreach (string file in Directory.EnumerateFiles(HideShotConstants.PlugInDataPath).Where(f => FileUtilities.HasJpgExtension(f)))
            {
                FileUtilities.DeleteFile(file);
            }
        }

        /// <summary>
        /// Guid.Parse cannot fail here because GetCachedImages only returns files whose base name
        /// already equals a nest id string. If no cached image is known to the provider, the saved
        /// file on disk is checked instead.
        /// </summary>
        public static bool HasAnyHideShotImages(ProjectDocument source) => GetCachedImages(source).Any(i => source.NestEditor.NestImageProvider.HasImage(Guid.Parse(Path.GetFileNameWithoutExtension(i.Name)))) ||
                                                                           HasHideShotImages(source.FileName);

        public static bool HasHideShotImages(string fileName)
        {
            // Missing files and files without a zip header are rejected before opening. Any
            // exception while opening or reading the archive also yields false, so an unreadable
            // file is treated as having no images.
            if (!File.Exists(fileName) || !FileUtilities.HasZipHeader(fileName)) 
                return false;
            try
            {
                using (var retry = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                using (ZipArchive archive = new ZipArchive(retry.Stream)) 
                {
                    return archive.Entries.Any(e => e.FullName.StartsWith(HideShotConstants.PlugInDataFolder));
                }
            }
            catch 
            { 
                return false;
            }
        }

        public static void MoveCachedImagesToArchive(ProjectDocument document, ZipArchive archive, bool deleteCachedFiles)
        {
            foreach (FileInfo image in GetCachedImages(document))
            {
                // Cached files for nests the image provider does not report are skipped and left
                // on disk, even when deleteCachedFiles is true.
                if (document.NestEditor.NestImageProvider.HasImage(Guid.Parse(Path.GetFileNameWithoutExtension(image.Name))))
                {
                    // The entry path is built with Path.Combine, the same form that
                    // MoveImageToTempLocation looks up, so the two must change together.
                    string archiveEntryFilePath = Path.Combine(HideShotConstants.PlugInDataFolder, image.Name);
                    using (var archiveOut = archive.CreateEntry(archiveEntryFilePath).Open())
                    using (var retry = FileUtilities.CallabexOpenStream(image.FullName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                    {
                        retry.Stream.CopyTo(archiveOut);
                    }
                    if (deleteCachedFiles)
                    {
                        FileUtilities.DeleteFile(image.FullName);
                    }
                }
            }
        }

        public static void MoveArchiveImagesToCache(ZipArchive archive, ProjectDocument document)
        {
            foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith(HideShotConstants.PlugInDataFolder)))
            {
                // Entries whose base name matches no nest in the document are neither extracted
                // nor registered.
                Nest nest = document.Project.Nests.FirstOrDefault(n => n.PersistentId.ToString() == Path.GetFileNameWithoutExtension(entry.Name));
                if (nest != null)
                {
                    string newfileName = Path.Combine(HideShotConstants.PlugInDataPath, entry.Name);
                    // Extraction overwrites any cached file of the same name before the image
                    // provider is given its path.
                    entry.ExtractToFile(newfileName, true);
                    document.NestEditor.NestImageProvider.AddImageFromFile(nest, newfileName);
                }
            }
        }

        public static void TransferImages(string oldFileName, ProjectDocument document, ZipArchive archive, IReadOnlyList<string> cachedImageNames)
        {
            //copy images from pre-conversion template that may not be in the new project 
            using (var retry = FileUtilities.CallabexOpenStream(oldFileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
            using (ZipArchive beforeArchive = new ZipArchive(retry.Stream))
            foreach (var beforeEntry in beforeArchive.Entries.Where(e => e.FullName.StartsWith(HideShotConstants.PlugInDataFolder)))
            {
                // The name check keeps an image already written from the cache from being added a
                // second time, since ZipArchive.CreateEntry accepts duplicate names. The copied
                // entry keeps its original full path.
                if (!cachedImageNames.Contains(beforeEntry.Name) &&
                     document.NestEditor.NestImageProvider.HasImage(Guid.Parse(Path.GetFileNameWithoutExtension(beforeEntry.Name))))
                {
                    var archiveEntry = archive.CreateEntry(beforeEntry.FullName);
                    using (var oldStream = beforeEntry.Open())
                    using (var newStream = archiveEntry.Open())
                    {
                        oldStream.CopyTo(newStream);
                    }
                }
            }
        }

        public static bool MoveImageToTempLocation(string fileName, Nest nest)
        {
            string file = FileUtilities.AppendExtension(Path.Combine(HideShotConstants.PlugInDataPath, nest.PersistentId.ToString()), ".jpg");
            bool moved = false;
            // The cached copy is preferred. The archive named by fileName is opened only when no
            // cached file exists for this nest, and either source overwrites the temp file.
            if (File.Exists(file))
            {
                //copy image out of app data plugin folder to  hideshot temp folder 
                File.Copy(file, HideShotConstants.TempImageFileName, true);
                moved = true;
            }
            else if (FileUtilities.IsProjectArchive(fileName))
            {
                using (var retry = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                using (ZipArchive archive = new ZipArchive(retry.Stream))
                {
                    var archiveEntryFilePath = FileUtilities.AppendExtension(Path.Combine(HideShotConstants.PlugInDataFolder, nest.PersistentId.ToString()), ".jpg");
                    var archiveEntry = archive.GetEntry(archiveEntryFilePath);
                    if (archiveEntry != null)
                    {
                        archiveEntry.ExtractToFile(HideShotConstants.TempImageFileName, true);
                        moved = true;
                    }
                }
            }
            // Result is true only when this call wrote the nest's image to the temp file.
            return moved;
        }
    }
}
