using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// File helpers shared by every product: opening with retries, deleting, moving and copying without
    /// throwing, dialog filters and extension tests, zip checks and finding the installed programs.
    /// </summary>
    public static class FileUtilities
    {
        private const string AllFilesFilter = "All Files (*.*)|*.*";
        private const int DeleteWaitMilliseconds = 2000;
        private const int DeleteWaitInterval = 50;

        /// <summary>
        /// Where <see cref="GetFileExtensionFilters"/> puts the "All Files (*.*)" entry; None leaves it out.
        /// </summary>
        public enum AllFilesFilterPlacement
        {
            None,
            First,
            Second,
            FourthPlace,
            Last
        }

        public enum PatternSmithVersion
        {
            Standard
        }

        /// <summary>
        /// The outcome of <see cref="CallabexOpenStream"/>; disposing it closes the stream.
        /// </summary>
        public class OpenStreamResult : IDisposable
        {
            public OpenStreamResult(Stream stream)
            {
                Stream = stream;
            }

            public OpenStreamResult(Exception exception)
            {
                Exception = exception;
            }

            public Stream Stream { get; private set; }

            public Exception Exception { get; }

            public bool Success => Stream != null;

            public void Dispose()
            {
                Stream?.Dispose();
                Stream = null;
            }
        }

        /// <summary>
        /// Extensions of printed-graphics files.
        /// </summary>
        public static readonly IReadOnlyCollection<string> PrintShotExtensions = new[] { ".pdf", ".ps", ".eps" };

        #region Opening

        /// <summary>
        /// Opens a file stream, trying again after <paramref name="defaultDelayBetweenAttempts"/> ms while the
        /// file is in use, up to <paramref name="defaultNumberOfTries"/> times. When every try fails the last
        /// error is returned in the result, or thrown when <paramref name="returnValueIfFailed"/> is false.
        /// </summary>
        public static OpenStreamResult CallabexOpenStream(this string path, FileMode fileMode = FileMode.Open,
            FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.None, int defaultNumberOfTries = 3,
            int defaultDelayBetweenAttempts = 100, bool returnValueIfFailed = true)
        {
            Exception lastException = null;
            int tries = Math.Max(1, defaultNumberOfTries);
            for (int attempt = 0; attempt < tries; attempt++)
            {
                try
                {
                    return new OpenStreamResult(new FileStream(path, fileMode, fileAccess, fileShare));
                }
                catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException ||
                                          e is ArgumentException || e is NotSupportedException)
                {
                    lastException = e;
                    break;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    lastException = e;
                    if (attempt + 1 < tries)
                    {
                        Thread.Sleep(defaultDelayBetweenAttempts);
                    }
                }
            }

            if (!returnValueIfFailed)
            {
                throw lastException;
            }
            return new OpenStreamResult(lastException);
        }

        public static Bitmap LoadImage(string fileName)
        {
            using (OpenStreamResult result = CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (!result.Success) return null;
                using (Image image = Image.FromStream(result.Stream))
                {
                    return new Bitmap(image);
                }
            }
        }

        #endregion

        #region Deleting, moving and copying

        /// <summary>
        /// Deletes the file if it exists; errors are ignored.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                    File.Delete(fileName);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Deletes the file and waits until it is gone. Returns whether it is gone; with
        /// <paramref name="ignoreErrors"/> false a file that stays throws.
        /// </summary>
        public static bool DeleteFileAndWait(string fileName, bool ignoreErrors = true)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return true;

            Exception error = null;
            try
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                error = e;
            }

            var stopwatch = Stopwatch.StartNew();
            while (File.Exists(fileName) && stopwatch.ElapsedMilliseconds < DeleteWaitMilliseconds)
            {
                Thread.Sleep(DeleteWaitInterval);
            }

            if (!File.Exists(fileName)) return true;
            if (!ignoreErrors)
            {
                throw new IOException(string.Format(CultureInfo.CurrentCulture, Resources.UnableToDeleteFileError, fileName), error);
            }
            return false;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShFileOpStruct
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref ShFileOpStruct fileOp);

        private const uint FoDelete = 0x0003;
        private const ushort FofSilent = 0x0004;
        private const ushort FofNoConfirmation = 0x0010;
        private const ushort FofAllowUndo = 0x0040;
        private const ushort FofNoErrorUi = 0x0400;

        /// <summary>
        /// Moves the file to the recycle bin. Returns whether it is gone from its folder.
        /// </summary>
        public static bool DeleteFileToRecycleBin(string fileName)
        {
            try
            {
                if (!File.Exists(fileName)) return false;
                var fileOp = new ShFileOpStruct
                {
                    wFunc = FoDelete,
                    pFrom = Path.GetFullPath(fileName) + "\0\0",
                    fFlags = FofAllowUndo | FofNoConfirmation | FofSilent | FofNoErrorUi
                };
                return SHFileOperation(ref fileOp) == 0 && !fileOp.fAnyOperationsAborted && !File.Exists(fileName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool MoveFile(string sourceFileName, string destinationFileName, bool overwrite = false)
        {
            try
            {
                if (File.Exists(destinationFileName))
                {
                    if (!overwrite) return false;
                    if (!DeleteFileAndWait(destinationFileName)) return false;
                }
                File.Move(sourceFileName, destinationFileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool CopyFile(string sourceFileName, string destinationFileName, bool overwrite = false)
        {
            try
            {
                if (File.Exists(destinationFileName))
                {
                    if (!overwrite) return false;
                    File.SetAttributes(destinationFileName, FileAttributes.Normal);
                }
                File.Copy(sourceFileName, destinationFileName, overwrite);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a file can be written at this path: an existing file must open for writing, a new one
        /// must be creatable in an existing folder.
        /// </summary>
        public static bool DestinationIsValidForWriting(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    using (new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                        return true;
                    }
                }

                string directory = GetDirectoryName(fileName);
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory)) return false;
                using (new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns <paramref name="fileName"/> inside <paramref name="folder"/>, numbered " (2)", " (3)" ... when
        /// the name is taken.
        /// </summary>
        public static string GetUniqueFileName(string fileName, string folder)
        {
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(folder) ||
                fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidPathForUniqueFileNameError, Path.Combine(folder ?? "", fileName ?? "")));
            }

            string path = Path.Combine(folder, fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            for (int number = 2; File.Exists(path); number++)
            {
                path = Path.Combine(folder, $"{name} ({number}){extension}");
            }
            return path;
        }

        #endregion

        #region Names and folders

        /// <summary>
        /// Like <see cref="Path.GetDirectoryName"/>, but an empty string for a path without one or an invalid path.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            try
            {
                return string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The folder to open a dialog in: <paramref name="initialDirectory"/> when it exists, else
        /// <paramref name="defaultDirectory"/> when that exists, else an empty string.
        /// </summary>
        public static string ValidateInitialDirectory(string initialDirectory, string defaultDirectory = "")
        {
            if (!string.IsNullOrWhiteSpace(initialDirectory) && Directory.Exists(initialDirectory)) return initialDirectory;
            if (!string.IsNullOrWhiteSpace(defaultDirectory) && Directory.Exists(defaultDirectory)) return defaultDirectory;
            return string.Empty;
        }

        /// <summary>
        /// The file name part of <paramref name="fileName"/> with characters a file name cannot hold removed.
        /// </summary>
        public static string ValidateOpenSaveFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return string.Empty;
            string name = fileName.Substring(fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// The extension of <paramref name="fileName"/> in lower case, with its dot.
        /// </summary>
        public static string GetLcExtension(string fileName)
        {
            try
            {
                return (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool HasExtension(string fileName, string extension)
        {
            return string.Equals(GetLcExtension(fileName), extension?.ToLowerInvariant(), StringComparison.Ordinal);
        }

        public static bool HasJpgExtension(string fileName)
        {
            return HasExtension(fileName, ".jpg") || HasExtension(fileName, ".jpeg");
        }

        public static string AppendExtension(string fileName, string extension)
        {
            return HasExtension(fileName, extension) ? fileName : fileName + extension;
        }

        /// <summary>
        /// A project file (.project, or a .cadshot capture, which is a project too).
        /// </summary>
        public static bool IsProjectArchive(string fileName)
        {
            return HasExtension(fileName, ".project") || HasExtension(fileName, ".cadshot");
        }

        /// <summary>
        /// A file of one of the zip-based formats of these products.
        /// </summary>
        public static bool IsQuanerenArchive(string fileName)
        {
            return IsProjectArchive(fileName) || HasExtension(fileName, ".templates");
        }

        /// <summary>
        /// Builds an Open/Save dialog filter: one entry per name in <paramref name="extensionsByFilterName"/>,
        /// optionally led by an "All Supported Files" entry, and an "All Files (*.*)" entry at <paramref name="placement"/>.
        /// </summary>
        public static string GetFileExtensionFilters(AllFilesFilterPlacement placement, bool includeAllSupportedFilesFilter,
            Dictionary<string, string[]> extensionsByFilterName)
        {
            var filters = new List<string>();
            if (includeAllSupportedFilesFilter)
            {
                filters.Add(BuildFilter(Resources.AllSupportedFiles,
                    extensionsByFilterName.SelectMany(p => p.Value).Distinct(StringComparer.OrdinalIgnoreCase)));
            }
            filters.AddRange(extensionsByFilterName.Select(p => BuildFilter(p.Key, p.Value)));

            switch (placement)
            {
                case AllFilesFilterPlacement.None:
                    break;
                case AllFilesFilterPlacement.First:
                    filters.Insert(0, AllFilesFilter);
                    break;
                case AllFilesFilterPlacement.Second:
                    filters.Insert(Math.Min(1, filters.Count), AllFilesFilter);
                    break;
                case AllFilesFilterPlacement.FourthPlace:
                    filters.Insert(Math.Min(3, filters.Count), AllFilesFilter);
                    break;
                case AllFilesFilterPlacement.Last:
                    filters.Add(AllFilesFilter);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
            }

            return string.Join("|", filters);
        }

        private static string BuildFilter(string name, IEnumerable<string> extensions)
        {
            string patterns = string.Join(";", extensions.Select(e => "*" + e));
            return $"{name} ({patterns})|{patterns}";
        }

        /// <summary>
        /// The import extensions and their groups; none has an optimization configuration by default.
        /// </summary>
        public static IEnumerable<FileExtensionOptimizationConfiguration> GetDefaultFileExtensionOptimizationConfigurations()
        {
            yield return new FileExtensionOptimizationConfiguration(".project", FileExtensionOptimizationGroup.Quaneren);
            yield return new FileExtensionOptimizationConfiguration(".psxml", FileExtensionOptimizationGroup.LegacyQuaneren);
            foreach (string extension in new[] { ".dxf", ".gbr", ".iso", ".cmd", ".pat", ".ntv", ".abl" })
            {
                yield return new FileExtensionOptimizationConfiguration(extension, FileExtensionOptimizationGroup.Other);
            }
        }

        #endregion

        #region Zip

        /// <summary>
        /// Whether the file starts with a zip signature (a local file header, or the end record of an empty zip).
        /// </summary>
        public static bool HasZipHeader(string fileName)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var bytes = new byte[4];
                    if (stream.Read(bytes, 0, 4) != 4) return false;
                    uint signature = BitConverter.ToUInt32(bytes, 0);
                    return signature == 0x04034b50 || signature == 0x06054b50;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the file is a zip whose every entry reads to its end; <paramref name="entryCount"/> is the
        /// number of entries (0 when the check fails).
        /// </summary>
        public static bool TryValidateStandardZip(string fileName, out int entryCount)
        {
            entryCount = 0;
            try
            {
                if (!HasZipHeader(fileName)) return false;
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    var buffer = new byte[81920];
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        using (Stream entryStream = entry.Open())
                        {
                            long total = 0;
                            int count;
                            while ((count = entryStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                total += count;
                            }
                            if (total != entry.Length) return false;
                        }
                    }
                    entryCount = archive.Entries.Count;
                    return true;
                }
            }
            catch (Exception)
            {
                entryCount = 0;
                return false;
            }
        }

        #endregion

        #region Finding programs

        /// <summary>
        /// Looks for <paramref name="exeName"/> in this program's folder, then in the folders next to it
        /// (the other products' install folders), then on the PATH. Null when not found.
        /// </summary>
        private static string FindInstalledExe(string exeName)
        {
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string candidate = Path.Combine(baseDirectory, exeName);
                if (File.Exists(candidate)) return candidate;

                string parent = GetDirectoryName(baseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (!string.IsNullOrEmpty(parent) && Directory.Exists(parent))
                {
                    foreach (string directory in Directory.EnumerateDirectories(parent))
                    {
                        candidate = Path.Combine(directory, exeName);
                        if (File.Exists(candidate)) return candidate;
                    }
                }
            }
            catch (Exception)
            {
                // fall through to the PATH
            }

            return FindExeOnPath(exeName);
        }

        public static string FindPatternSmithExe(PatternSmithVersion version = PatternSmithVersion.Standard)
        {
            return FindInstalledExe("PatternSmith.exe");
        }

        public static string FindCadShotVisionExe()
        {
            return FindInstalledExe(Constants.CadShotVisionExeName + ".exe");
        }

        public static string FindCadShotMobileServerExe()
        {
            return FindInstalledExe("CadShotServer.exe");
        }

        public static string FindCadShotMobile2EditorExe()
        {
            return FindInstalledExe("CadShotMobile2.exe");
        }

        /// <summary>
        /// The file version of the installed capture server, or null when it is not installed.
        /// </summary>
        public static Version FindCadShotMobileVersion()
        {
            string exe = FindCadShotMobileServerExe();
            if (string.IsNullOrEmpty(exe)) return null;
            try
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(exe);
                return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The full path of <paramref name="exeName"/> in a folder of the PATH variable, or null.
        /// </summary>
        public static string FindExeOnPath(string exeName)
        {
            string pathVariable = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            foreach (string directory in pathVariable.Split(Path.PathSeparator))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(directory)) continue;
                    string candidate = Path.Combine(directory.Trim().Trim('"'), exeName);
                    if (File.Exists(candidate)) return candidate;
                }
                catch (Exception)
                {
                    // skip invalid entries
                }
            }
            return null;
        }

        /// <summary>
        /// Finds <paramref name="exeName"/>.exe in the install folder that the uninstall entry
        /// <paramref name="installKeyName"/> (an installer's "_is1" key) records. Null when not installed.
        /// </summary>
        public static string FindExeFromInstallRegistry(string installKeyName, string exeName)
        {
            const string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                foreach (RegistryHive hive in new[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
                {
                    try
                    {
                        using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
                        using (RegistryKey key = root.OpenSubKey(uninstallKey + installKeyName + "_is1") ?? root.OpenSubKey(uninstallKey + installKeyName))
                        {
                            if (!(key?.GetValue("InstallLocation") is string location) || string.IsNullOrWhiteSpace(location)) continue;
                            string candidate = Path.Combine(location, AppendExtension(exeName, ".exe"));
                            if (File.Exists(candidate)) return candidate;
                        }
                    }
                    catch (Exception)
                    {
                        // try the next view
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
