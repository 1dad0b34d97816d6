using Quaneren.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.SelectFolder;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.ProductPackaging.Interfaces;

namespace Workflow.Utilities
{
    public static class Utilities
    {
        const int MaximumFileNameLength = 259;

        /// <summary>
        /// The low 16 bits of the HRESULT hold the Win32 error code; 32 and 33 are the sharing and
        /// lock violations.
        /// </summary>
        static bool IsFileLocked(Exception exception)
        {
            System.Diagnostics.Debug.Assert(exception != null, "exception != null");
            int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(exception) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }

        /// <summary>
        /// Opening for exclusive read and write fails while another process holds the file, which
        /// is what the callers test for.
        /// </summary>
        internal static bool CanReadFile(string filePath)
        {
            //Try-Catch so we dont crash the program and can check the exception
            try
            {
                using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    fileStream.Close();
            }
            catch (IOException ex)
            {
                //check if message is for a File IO
                return !IsFileLocked(ex);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            //If were are able to read and write, then we can move forward with our code
            return true;
        }

        /// <summary>
        /// Generates a unique file name.
        /// </summary>
        /// <param name="basePath">Path to the folder being used.</param>
        /// <param name="baseFileName">Base file name.</param>
        /// <param name="extensionWithDot">File extension.</param>
        /// <param name="removeExistingFiles">Whether to remove filename if it exists before making a new one.</param>
        public static string GetUniqueFileName(string basePath, string baseFileName, string extensionWithDot, bool removeExistingFiles)
        {
            int i = 0;

            string fileNameOnly = baseFileName + extensionWithDot;
            var fullPath = Path.Combine(basePath, fileNameOnly);

            // Names go base, base(1), base(2) until one is free; with removal allowed the first
            // existing file that is not locked is deleted and its name reused.
            while (File.Exists(fullPath))
            {
                if (removeExistingFiles && CanReadFile(fullPath))
                {
                    File.Delete(fullPath);

                    // don't let the file name be incremented
                    return fileNameOnly;
                }

                i++;
                fileNameOnly = $"{baseFileName}({i}){extensionWithDot}";
                fullPath = Path.Combine(basePath, fileNameOnly);
            }

            return fileNameOnly;
        }

        public static string CreateCompletePatternPath(string partialPath)
        {
            var patternPath = ApplicationContainer.Config.GetConfig().PatternPath;

            return Path.Combine(patternPath, partialPath);
        }

        /// <summary>
        /// Returns the path relative to the configured pattern folder, or an empty string when it
        /// lies outside; the extra one skips the separator when the folder lacks a trailing
        /// backslash.
        /// </summary>
        public static string GetPartialPatternPath(string completePath)
        {
            var patternPath = ApplicationContainer.Config.GetConfig().PatternPath;

            // The prefix match ignores case, as Windows paths do.
            if (completePath.StartsWith(patternPath, true, System.Globalization.CultureInfo.CurrentUICulture))
            {
                if (patternPath.EndsWith("\\"))
                    return completePath.Substring(patternPath.Length);
                else
                    return completePath.Substring(patternPath.Length + 1);
            }

            return "";
        }

        public static bool GetFolder(out string folder, string startPath = "", string dialogTitle = null)
        {
            var fsd = new FolderSelectDialog(dialogTitle);
            if (!string.IsNullOrWhiteSpace(startPath) && Directory.Exists(startPath))
            {
                // For an existing start folder the dialog opens in its parent with that folder
                // preselected.
                fsd.FolderName = Path.GetFileName(startPath);
                fsd.InitialDirectory = FileUtilities.GetDirectoryName(startPath);
            }
            else
                fsd.InitialDirectory = FileUtilities.ValidateInitialDirectory(startPath, ApplicationContainer.WorkflowDocumentsPath);

            if (fsd.ShowDialog(ApplicationContainer.MainWindow))
            {
                folder = fsd.FolderName;
                return true;
            }

            folder = "";
            return false;
        }


        /// <summary>
        /// Builds a .project name from the enabled tags, numbering it on collision, and reports
        /// whether a number had to be added.
        /// </summary>
        public static string GetUniqueFileName(string basePath, FileNaming fileTags, IFileName info, out bool originalPathModified, out string fileNameOnly)
        {
            var extension = ".project";
            var baseName = GetName(fileTags, info);
            var i = 0;

            fileNameOnly = baseName + extension;

            // The length limit is applied to each candidate after its number is chosen, so the
            // clamped name keeps that number and is the name checked for existence.
            if (Path.Combine(basePath, fileNameOnly).Length > MaximumFileNameLength)
                fileNameOnly = ClampFileNameLength(fileNameOnly, basePath, extension, i);

            originalPathModified = false;

            while (File.Exists(Path.Combine(basePath, fileNameOnly)))
            {
                originalPathModified = true;

                i++;
                fileNameOnly = $"{baseName}({i}){extension}";
                if (Path.Combine(basePath, fileNameOnly).Length > MaximumFileNameLength)
                    fileNameOnly = ClampFileNameLength(fileNameOnly, basePath, extension, i);
            }

            return Path.Combine(basePath, fileNameOnly);
        }

        /// <summary>
        /// Cuts the name so folder, separator, name, "(n)" and extension fit in 259 characters; for
        /// n = 12 the suffix costs 2 + 2 = 4 characters.
        /// </summary>
        private static string ClampFileNameLength(string fileName, string basePath, string extension, int fileNumber)
        {
            var nameLength = fileName.Substring(0,
                MaximumFileNameLength - basePath.Length - 1 - extension.Length -
                (fileNumber == 0 ? 0 : (2 + (int)(Math.Log10(fileNumber) + 1))));

            return $"{nameLength}{(fileNumber == 0 ? "" : $"({fileNumber})")}{extension}";
        }

        /// <summary>
        /// Unlike GetName, tags are never replaced with real values here; only dates are filled in,
        /// and the extension is included.
        /// </summary>
        public static string GetDefaultName(FileNaming fileNaming)
        {
            var overallFirst = true;
            var name = "";

            foreach (var fileTag in fileNaming.FileTags)
            {
                if (!fileTag.Enabled)
                    continue;

                var tagStr = fileTag is DateTag tag ? GetDateString(tag.Format) : fileTag.Name;

                name += (overallFirst ? tagStr : "-" + tagStr);

                overallFirst = false;
            }
            name += ".project";

            return name;
        }

        /// <summary>
        /// Converts a <see cref="DateFormat"/> into a string.
        /// </summary>
        /// <param name="format">The date format.</param>
        private static string GetDateString(DateFormat format)
        {
            // Each call reads the clock, so two date tags in one name can differ if a second or
            // minute passes between them.
            var time = DateTime.Now;

            switch (format)
            {
                case DateFormat.MonthDay:
                    // Semicolons stand in for the time colons, which are not allowed in file
                    // names.
                    return $"{time:MM'-'dd}";
                case DateFormat.MonthDayTime:
                    return $"{time:MM'-'dd HH';'mm}";
                case DateFormat.MonthDayTimeSeconds:
                    return $"{time:MM'-'dd HH';'mm';'ss}";
                case DateFormat.YearMonthDay:
                    return $"{time:yyyy'-'MM'-'dd}";
                case DateFormat.YearMonthDayTime:
                    return $"{time:yyyy'-'MM'-'dd HH';'mm}";
                case DateFormat.YearMonthDayTimeSeconds:
                    return $"{time:yyyy'-'MM'-'dd HH';'mm';'ss}";
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        private static string GetOrderString(IEnumerable<string> orders)
        {
            // Duplicate order numbers are dropped and the rest sorted, e.g. "B","A","B" gives
            // "A+B"; an empty sequence gives an empty string.
            return string.Join("+", orders.Distinct().OrderBy(s => s));
        }

        private static string GetName(FileNaming fileNaming, IFileName info)
        {
            var overallFirst = true;
            var name = "";

            foreach (var fileTag in fileNaming.FileTags.Where(t => t.Enabled))
            {
                var tagStr = "";
                switch(fileTag)
                {
                    case MaterialIdTag _:
                        tagStr = info.MaterialId;
                        break;
                    case MaterialNameTag _:
                        tagStr = info.MaterialName;
                        break;
                    case OrderTag _:
                        tagStr = GetOrderString(info.OrderNumbers());
                        break;
                    case DateTag tag:
                        tagStr = GetDateString(tag.Format);
                        break;
                }

                //Used for cut lists, material ids and names are the only field that can have bad characters.
                tagStr = ExtractIllegalCharacters(tagStr);

                // A tag that yields nothing, including after stripping characters, falls back to
                // the tag's own name so no part of the name is blank.
                if (string.IsNullOrEmpty(tagStr))
                {
                    tagStr = fileTag.Name;
                }

                name += (overallFirst ? tagStr : "-" + tagStr);

                overallFirst = false;
            }
            return name;
        }

        /// <summary>
        /// Removes every character the file system does not allow in a name; the result can be
        /// empty.
        /// </summary>
        private static string ExtractIllegalCharacters(string charString)
        {
            return System.IO.Path.GetInvalidFileNameChars().Aggregate(charString,
                (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        /// <summary>
        /// Tries to convert a string to an angle value constrained to circle (0 - 360). If the conversion fails the default value (0 - 360 constraint) is returned.
        /// </summary>
        public static double GetAngleValue(string value, double defaultValue = 0)
        {
            // Parsing uses the current culture, so the decimal separator follows the user's
            // settings.
            if (!double.TryParse(value, out var doubleVal))
                return defaultValue;

            return doubleVal.ConstrainAngle();
        }

        /// <summary>
        /// Returns if a string contains a valid double representing an angle value (absolute(value) &lt; 360).
        /// This method doesn't constrain the angle to the 0-360 dgrees range, so negative angles are also valid.
        /// </summary>
        public static bool IsAngleDegreeValue(string value)
        {
            if (!double.TryParse(value, out var doubleVal))
                return false;

            // Math.Abs is never negative, so only the upper bound limits the range; NaN fails it
            // and is rejected.
            return Math.Abs(doubleVal) >= 0 && Math.Abs(doubleVal) < 360;
        }
    }
}
