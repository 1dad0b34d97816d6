/*
 * Keeps one image container per nest, keyed by the nest's persistent id, for the painting editor.
 * The constructor gathers images first from .jpg files in the plug-in data folder whose names
 * parse as a nest id, then from matching entries inside a project archive. A cached file wins over
 * an archive entry for the same id. Each image is wrapped with the project-to-nest transform read
 * once at construction. Later calls add, replace, look up or remove containers, and Dispose
 * releases every container still held. NestImageSource either loads its bitmap lazily from a file
 * or holds one it was given.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors.Imaging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Plugin.HideShot.Painting.State
{
    public class NestImageProvider : INestImageProvider, IDisposable
    {
        private readonly ITransformSource _transformSource;
        /// <summary>
        /// Containers held here are disposed by Dispose; RemoveImage hands a container back to the
        /// caller and drops it from the dictionary.
        /// </summary>
        private readonly Dictionary<Guid, NestImageContainer> _nestImages = new Dictionary<Guid, NestImageContainer>();

        public NestImageProvider(string projectFileName, IReadOnlyCollection<Nest> nests,
            ITransformSource transformSource)
        {
            _transformSource = transformSource;

            // Sources are collected by nest id first, so cache and archive are merged before any
            // container is built.
            var imageSourceSet = new Dictionary<Guid, INestImageSource>();
            var directory = new DirectoryInfo(HideShotConstants.PlugInDataPath);
            if (directory.Exists)
            {
                foreach (var fileInfo in directory.GetFiles().Where(f => FileUtilities.HasJpgExtension(f.Name)))
                {
                    // Only files whose name without extension parses as a Guid count; any other
                    // jpg in the folder is skipped.
                    if (!Guid.TryParse(Path.GetFileNameWithoutExtension(fileInfo.Name), out var nestId))
                    {
                        continue;
                    }

                    // Cached images for nests not in the given collection are not loaded, though
                    // the files are left on disk.
                    if (!nests.Any(n => n.PersistentId == nestId))
                    {
                        continue;
                    }

                    // Only the path is stored here; the bitmap is read on the first ProvideImage
                    // call.
                    imageSourceSet.Add(nestId, new NestImageSource(fileInfo.FullName));
                    LogDebugMessage($"NestImageProvider: Adding from cache: {nestId}");
                }
            }

            // Copy images from project
            try
            {
                // Any failure while opening or reading the archive is swallowed by the empty
                // catch. The provider keeps whatever was gathered up to that point.
                if (FileUtilities.IsProjectArchive(projectFileName))
                {
                    using (var openResult = FileUtilities.CallabexOpenStream(projectFileName, FileMode.Open, FileAccess.Read,
                        FileShare.None, 5, 100, true))
                    using (var zipArchive = new ZipArchive(openResult.Stream))
                    {
                        // Entries are chosen by a path prefix equal to the plug-in folder name.
                        // Unlike the cache files, they are not checked against the given nests.
                        foreach (var zipArchiveEntry in zipArchive.Entries.Where(e =>
                            e.FullName.StartsWith(HideShotConstants.PlugInDataFolder)))
                        {
                            using (var zipStream = zipArchiveEntry.Open())
                            {
                                if (!Guid.TryParse(Path.GetFileNameWithoutExtension(zipArchiveEntry.Name),
                                    out var guid))
                                {
                                    continue;
                                }

                                // A cached file for the same nest takes precedence over the
                                // archived copy.
                                if (imageSourceSet.ContainsKey(guid))
                                {
                                    continue;
                                }

                                {
                                    // The image is decoded now, while the entry stream is still
                                    // open, and copied into a new Bitmap.
                                    imageSourceSet.Add(guid,
                                        new NestImageSource(new Bitmap(Image.FromStream(zipStream))));
                                    LogDebugMessage($"NestImageProvider: Adding from archive: {guid}");
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Reconstitute the dictionary of IDataSources w/transforms at the point of creation
            var project2NestTransform = _transformSource.GetTransform().Transform;
            // Every container built here shares the single project-to-nest transform fetched just
            // above.
            foreach (var kvp in imageSourceSet)
            {
                _nestImages.Add(kvp.Key, new NestImageContainer(kvp.Value, project2NestTransform));
            }
        }

        /// <summary>
        /// Returns null when the nest has no image; the returned container stays in the dictionary.
        /// </summary>
        public NestImageContainer GetNestImage(Nest nest)
        {
            if (_nestImages.TryGetValue(nest.PersistentId, out var value))
            {
                LogDebugMessage($"NestImageProvider: Returning source for: {nest.PersistentId}");
                return value;
            }

            LogDebugMessage($"NestImageProvider: No source for: {nest.PersistentId}");
            return null;
        }

        /// <summary>
        /// The new container takes the transform current at call time, not the one captured at
        /// construction. An existing container is disposed before it is replaced.
        /// </summary>
        public void AddImageFromFile(Nest nest, string fileName)
        {
            if (_nestImages.ContainsKey(nest.PersistentId))
            {
                LogDebugMessage($"NestImageProvider: Replacing source for: {nest.PersistentId}");
                _nestImages[nest.PersistentId].Dispose();
                _nestImages[nest.PersistentId] = new NestImageContainer(new NestImageSource(fileName),
                    _transformSource.GetTransform().Transform);
            }
            else
            {
                LogDebugMessage($"NestImageProvider: Adding source for: {nest.PersistentId}");
                _nestImages.Add(nest.PersistentId,
                    new NestImageContainer(new NestImageSource(fileName), _transformSource.GetTransform().Transform));
            }
        }

        /// <summary>
        /// Only the Source of the given container is reused. An existing entry keeps its own
        /// transform and a new entry takes the current one; the replaced container is not disposed
        /// here.
        /// </summary>
        public void AddImageFromSource(Nest nest, NestImageContainer container)
        {
            LogDebugMessage($"NestImageProvider: Adding source for: {nest.PersistentId}");
            if (_nestImages.ContainsKey(nest.PersistentId))
            {
                _nestImages[nest.PersistentId] = new NestImageContainer(container.Source, _nestImages[nest.PersistentId].Transform);
            }
            else
            {
                _nestImages.Add(nest.PersistentId, new NestImageContainer(container.Source, _transformSource.GetTransform().Transform));
            }
        }

        /// <summary>
        /// Removes without disposing, so the returned container becomes the caller's to dispose;
        /// returns null if the nest has none.
        /// </summary>
        public NestImageContainer RemoveImage(Nest nest)
        {
            if (!_nestImages.TryGetValue(nest.PersistentId, out var image))
            {
                return null;
            }

            LogDebugMessage($"NestImageProvider: Removing source for: {nest.PersistentId}");
            _nestImages.Remove(nest.PersistentId);
            return image;
        }

        public bool HasImage(Guid nestId)
        {
            return _nestImages.ContainsKey(nestId);
        }

        /// <summary>
        /// Has no body, so every debug message passed to it is discarded.
        /// </summary>
        private static void LogDebugMessage(string message)
        {
        }

        /// <summary>
        /// After this, lookups return null and HasImage is false for every id until images are
        /// added again.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in _nestImages)
            {
                item.Value.Dispose();
            }

            _nestImages.Clear();
        }
    }

    public class NestImageSource : INestImageSource, IDisposable
    {
        private readonly string _fileName;
        private Bitmap _image;

        public NestImageSource(string fileName)
        {
            _fileName = fileName;
        }

        public NestImageSource(Bitmap image)
        {
            _image = image;
        }

        /// <summary>
        /// Returns the held bitmap if there is one; otherwise loads it from the file once and
        /// caches it, so later calls return the same instance. Returns null when no file name was
        /// given or the file is missing; the next call tries again.
        /// </summary>
        public Bitmap ProvideImage()
        {
            if (_image != null)
            {
                return _image;
            }

            if (string.IsNullOrEmpty(_fileName) || !File.Exists(_fileName))
            {
                return null;
            }

            _image = FileUtilities.LoadImage(_fileName);
            return _image;
        }

        /// <summary>
        /// Disposes the cached bitmap, which is the same instance earlier ProvideImage calls
        /// returned.
        /// </summary>
        public void Dispose()
        {
            _image?.Dispose();
        }
    }
}
