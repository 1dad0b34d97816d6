/*
 * Unpacks the image entries of project archives into one shared cache folder, then points each
 * project's matching patterns at the extracted files; CleanupCache empties that folder again.
 * fileNames and projects are paired by index, so entry i of each list must describe the same
 * project and projects needs at least as many items as fileNames. Files that are not Quaneren
 * archives or lack a zip header are skipped.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using static Quaneren.Core.Constants;

namespace Quaneren.PatternSmith.FileSystem
{
    public static class BackgroundPhotoCache
    {
        private static string CachePath => QuanerenPatternSmithModuleDataPath("Backgrounds");

        public static void ExtractBackgroundImagesToCache(IReadOnlyList<string> fileNames, IReadOnlyList<PresentationProject> projects)
        {
            for (var i = 0; i < fileNames.Count; i++)
            {
                var fileName = fileNames[i];

                if (!FileUtilities.IsQuanerenArchive(fileName) || !FileUtilities.HasZipHeader(fileName))
                    continue;

                using (var callabexRslt = FileUtilities.CallabexOpenStream(fileName))
                using (var archive = new ZipArchive(callabexRslt.Stream))
                {
                    // Extract Background images
                    foreach (ZipArchiveEntry entry in archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name) && e.FullName.StartsWith("images/")))
                    {
                        // Folder entries have an empty Name and were filtered out above. Only the
                        // bare file name is kept, so any subfolders under images/ are flattened,
                        // and a cached file with the same name is overwritten.
                        var path = Path.Combine(CachePath, entry.Name);
                        entry.ExtractToFile(path, true);

                        var project = projects[i];

                        var replacedPatterns = new Dictionary<Pattern, Pattern>();
                        // The entry name must parse as a Guid, otherwise Guid.Parse throws. Each
                        // pattern whose BackgroundId matches gets a copy of its photo pointing at
                        // the cached path, and ReplacePatterns swaps all of them in one call per
                        // entry.
                        foreach (var p in project.Patterns.Where(p => p.BackgroundPhoto != null && p.BackgroundId == Guid.Parse(entry.Name)))
                        {
                            replacedPatterns[p] = p.With(backgroundPhoto: p.BackgroundPhoto.With(path));
                        }
                        project.ReplacePatterns(replacedPatterns);
                    }
                }
            }
        }

        public static void CleanupCache()
        {
            // Errors from listing or deleting files are logged and swallowed, so a missing folder
            // or a locked file ends the loop at that point without reaching the caller.
            try
            {
                var files = Directory.EnumerateFiles(CachePath);

                foreach (var file in files)
                    FileUtilities.DeleteFile(file);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }

}
