/*
 * Walks a root folder of UI sets and hands each set folder, or a zip archive extracted to a
 * temporary folder, to a caller-supplied visitor. It merges the visitor's per-set progress into
 * one overall progress sequence between 0 and 1. VisitRoot sets the order: the default folder
 * first, the default zip only when that folder did not finish, then other folders, then zips whose
 * name matches no finished folder. VisitPath handles a single folder or zip, and
 * GetValidDirectories filters subfolders. Work runs lazily as the sequence is enumerated.
 */
using System;
using System.Security;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace Quaneren.UI
{
    internal class UISetDataVisitor
    {
        /// <summary>
        /// Each set counts as one unit of numberOfOperations, so a set's progress plus the units
        /// before it, divided by the total, gives the overall value; a path that is not an existing
        /// directory yields nothing.
        /// </summary>
        public static IEnumerable<double> VisitRoot(string path, Func<string, IEnumerable<double>> visitDirectory)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            //Directory or require zip file
            var availableLocalSets = new List<string>();

            if (Directory.Exists(path))
            {
                //Detect the default part
                var defaultDirName = "default";
                var defaultDir = Path.Combine(path, defaultDirName);
                var defaultZip = Path.Combine(path, defaultDirName + ".zip");
                // The default name is listed up front so the zip loop skips default.zip, which is
                // handled separately above.
                availableLocalSets.Add(Path.GetFileNameWithoutExtension(defaultZip).ToLower());

                //Detect custom parts 
                var directories = GetValidDirectories(path).ToArray();
                var zips = Directory.GetFiles(path, "*.zip").ToArray();

                var hasDefaultDir = Directory.Exists(defaultDir);
                var hasDefaultZip = File.Exists(defaultZip);
                var dirHasCompleted = false;

                // Example: two folders, one zip, and both the default folder and default.zip
                // present give 5 units.
                var numberOfOperations = directories.Length + zips.Length + (hasDefaultDir ? 1 : 0) + (hasDefaultZip ? 1 : 0);
                // Starts at -1 because each step increments before use, so the first set counts 0
                // finished units.
                var operationsComplete = -1;

                if (hasDefaultDir)
                {
                    operationsComplete++;
                    var dirProgress = -1.0;
                    foreach (var progress in VisitPath(defaultDir, visitDirectory))
                    {
                        dirProgress = progress;
                        // Example with 5 units: the second unit at progress 0.5 yields (0.5 + 1) /
                        // 5 = 0.3.
                        yield return (progress + operationsComplete) / numberOfOperations;
                    }
                    // Only a last progress of exactly 1.0 counts as finished; otherwise the
                    // default zip is tried.
                    dirHasCompleted = dirProgress == 1.0;
                } 

                //Extracting local default set
                if (!dirHasCompleted && hasDefaultZip)
                {
                    operationsComplete++;

                    foreach (var progress in VisitPath(defaultZip, visitDirectory))
                    {
                        yield return (progress + operationsComplete) / numberOfOperations;
                    }
                }

                if (directories != null)
                    foreach (var subPath in directories)
                    {
                        // Incremented before the skip so a skipped entry still uses up its unit.
                        operationsComplete++;
                        if (String.Compare(Path.GetFileName(subPath), defaultDirName, true) == 0)
                            continue;

                        var visitProcess = -1.0;
                        foreach (var progress in VisitPath(subPath, visitDirectory))
                        {
                            visitProcess = progress;
                            yield return (progress + operationsComplete) / numberOfOperations;
                        }
                        // Finished folders are recorded, lowercased, so a zip of the same name is
                        // skipped later regardless of case.
                        if (visitProcess == 1)
                            availableLocalSets.Add(Path.GetFileName(subPath).ToLower());
                    }

                if (zips != null)
                    foreach (var subZip in zips)
                    {
                        operationsComplete++;
                        if (availableLocalSets.Contains(Path.GetFileNameWithoutExtension(subZip).ToLower()))
                            continue; //A directory of the same name already exists -> don't duplicate

                        foreach (var progress in VisitPath(subZip, visitDirectory))
                        {
                            yield return (progress + operationsComplete) / numberOfOperations;
                        }
                    }
            }
        }

        /// <summary>
        /// A .zip file, with its extension matched ignoring case, is extracted, visited and
        /// deleted; an existing folder goes straight to the visitor; anything else yields 0.99,
        /// meaning not finished.
        /// </summary>
        private static IEnumerable<double> VisitPath(string path, Func<string, IEnumerable<double>> visitDirectory)
        {
            if (File.Exists(path) && String.Compare(Path.GetExtension(path), ".zip", true) == 0)
            {
                string extractPath;
                // Retries random names until one does not exist, so extraction never writes into
                // an existing folder.
                while (true)
                {
                    extractPath = Path.Combine(Path.GetTempPath(), "Quaneren.UI");
                    extractPath = Path.Combine(extractPath, Path.GetRandomFileName());

                    if (!Directory.Exists(extractPath))
                        break;
                }

                var hasCompleted = false;
                var extracted = false;

                try
                {
                    Directory.CreateDirectory(extractPath);

                    var fastZip = new FastZip();
                    fastZip.ExtractZip(path, extractPath, ".*");

                    extracted = true;
                }
                catch (SharpZipBaseException) { }
                catch (IOException e) { }
                catch (SecurityException e) { }

                // Extraction counts as the first 20% and the visitor fills the remaining 80%, so
                // visitor progress 0.5 yields 0.6.
                if (extracted)
                {
                    yield return 0.2;

                    double progress = -1.0;
                    foreach (var p in visitDirectory(extractPath))
                    {
                        progress = p;
                        yield return (p * 0.8) + 0.2;
                    }

                    hasCompleted = progress == 1.0;
                }

                // Runs whether or not extraction or the visit succeeded; errors while deleting are
                // swallowed.
                if (Directory.Exists(extractPath))
                {
                    try
                    {
                        Directory.Delete(extractPath, true);
                    }
                    catch (IOException e) { }
                    catch (SecurityException e) { }
                }

                // Ends at 1 only when the visitor's last value was exactly 1.0; 0.99 marks a
                // failed or incomplete set.
                yield return hasCompleted ? 1 : 0.99;
            }
            else if (Directory.Exists(path))
            {
                foreach (var progress in visitDirectory(path))
                {
                    yield return progress;
                }
            }
            else
            {
                yield return 0.99;
            }
        }

        /// <summary>
        /// Skips subfolders whose lowercased name starts with a dot or equals default, so Default
        /// is skipped too.
        /// </summary>
        private static IEnumerable<string> GetValidDirectories(string path)
        {
            foreach (var dir in Directory.GetDirectories(path))
            {
                var dirName = Path.GetFileName(dir).ToLower();

                //Ignore extensions
                if (dirName.StartsWith(".")) continue;

                //Ignore default-prefix
                if (dirName == "default") continue;

                yield return dir;
            }
        }
    }
}
