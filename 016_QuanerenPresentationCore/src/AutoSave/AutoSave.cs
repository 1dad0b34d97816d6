/*
 * Writes timestamped auto-save copies of a project into a configured folder, removes old and
 * excess copies, and stores or restores pattern-editor data inside a project zip.
 * InitializeAutoSave must run first, because the folder, keep count, age limit and last purge date
 * all come from the shared _settings object. AutoSaveDocument builds a name of the form 'prefix
 * yyyy-MM-dd HH-mm-ss.project', creates the folder, lets the document write itself, then trims
 * that prefix's older copies. The same timestamp layout is parsed back to age files in the daily
 * purge and to strip the suffix from names.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.AutoSave;

public static class AutoSave
{
    /// <summary>
    /// Hyphens replace the colons that Windows file names cannot contain. Because the layout is
    /// fixed-width and starts with the largest unit, names with the same prefix sort in time order,
    /// which DeleteExcessAutoSaveFiles relies on. The regexes below must match this layout.
    /// </summary>
    private const string AutoSaveDateTimeFormat = "yyyy-MM-dd HH-mm-ss";
    /// <summary>
    /// Older entry name for the entities, read only when the Entities2EntryName entry is absent;
    /// AutoSavedFromPatternEditorV2 is then false. Writing always uses Entities2EntryName.
    /// </summary>
    public const string EntitiesEntryName = "AutoSave Pattern Editor.entities";
    public const string Entities2EntryName = "AutoSave Pattern Editor.elements";
    public const string PatternIdEntryName = "PatternId";
    public const string BackgroundImageSettingsEntryName = "AutoSave Background Settings.zip";
        
    #region Settings

    /// <summary>
    /// Null until InitializeAutoSave runs; every method that touches the folder, limits or purge
    /// date reads it.
    /// </summary>
    private static IAutoSaveSettings _settings;

    public static void InitializeAutoSave(IAutoSaveSettings settings)
    {
        _settings = settings;
    }

    #endregion

    #region Auto Save Implementation

    /// <summary>
    /// Each step runs only if the previous one succeeded: creating the folder, writing the
    /// document, then trimming old copies. If any of them fails the user is prompted, and answering
    /// Yes turns auto-save off. Exceptions thrown along the way are not caught here, but the
    /// finally block still clears both flags.
    /// </summary>
    public static bool AutoSaveDocument(ProjectDocumentBase document, DocumentManager documentManager)
    {
        bool autoSaveResult;
        try
        {
            documentManager.IsAutoSaving = true;
            string autoSaveFileName = GetAutoSaveFileName(document);
            autoSaveResult = CreateAutoSaveFolder(Path.GetDirectoryName(autoSaveFileName));
            if (autoSaveResult)
            {
                // Raised only around the document's own write; it is cleared right after and again
                // in finally in case AutoSave throws.
                document.Project.DontMarkAsPersisted = true;
                autoSaveResult = document.AutoSave(autoSaveFileName);
                document.Project.DontMarkAsPersisted = false;
            }
            if (autoSaveResult)
            {
                autoSaveResult = DeleteExcessAutoSaveFiles(document);
            }
            if (!autoSaveResult && 
                (UniformMessageBox.ShowError(
                        Resources.AutoSaveFailed, MessageBoxButton.YesNo) 
                        == MessageBoxResult.Yes))
            {
                _settings.EnableAutoSave = false;
            }
        }
        finally
        {
            document.Project.DontMarkAsPersisted = false;
            documentManager.IsAutoSaving = false;
        }
        return autoSaveResult;
    }

    static bool CreateAutoSaveFolder(string autoSaveFolder)
    {
        try
        {
            CommonFolderAccess.CreateFolders(autoSaveFolder);
        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Emptiness is tested on FileNameOnly, but the value comes from FileName with its extension
    /// stripped, so '...\Shirt.project' gives 'Shirt'. An untitled document, or a name made only of
    /// an extension, falls back to the localized untitled name.
    /// </summary>
    private static string GetAutoSaveFilePrefix(Document document)
    {
        string fileNameSegment = string.IsNullOrEmpty(document.FileNameOnly) ? Resources.UntitledProjectName : document.FileName;
        fileNameSegment = Path.GetFileNameWithoutExtension(fileNameSegment);
        if (string.IsNullOrEmpty(fileNameSegment))
        {
            fileNameSegment = Resources.UntitledProjectName;
        }
        return fileNameSegment;
    }

    private static string GetAutoSaveFileName(Document document)
    {
        string s = GetAutoSaveFilePrefix(document) + " " + DateTime.Now.ToString(AutoSaveDateTimeFormat, CultureInfo.InvariantCulture) + ".project";
        return Path.Combine(_settings.AutoSaveFolder, s);
    }

    /// <summary>
    /// The regex is not anchored, so it takes the first 'timestamp.project' run anywhere in the
    /// path. TryParseExact rejects impossible values such as month 13, and the method then returns
    /// null.
    /// </summary>
    static DateTime? DateTimeFromAutoSaveFileName(string fileName)
    {
        string pattern = @"(\d{4}-\d{2}-\d{2} \d{2}-\d{2}-\d{2})\.project";
        Match match = Regex.Match(fileName, pattern);
        if (match.Success && DateTime.TryParseExact(match.Groups[1].Value, AutoSaveDateTimeFormat,
                                     CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Removes the ' yyyy-MM-dd HH-mm-ss' part but keeps the extension, so 'Shirt
    /// &lt;timestamp&gt;.project' becomes 'Shirt.project'. Names without a valid timestamp come
    /// back unchanged. If a name has two timestamps, the greedy group strips only the last one.
    /// </summary>
    public static string FileNameWithoutAutoSaveSuffix(string fileName)
    {
        if (!DateTimeFromAutoSaveFileName(fileName).HasValue)
        {
            return fileName;
        }

        string pattern = @"(.*) \d{4}-\d{2}-\d{2} \d{2}-\d{2}-\d{2}(\.project)";
        Match match = Regex.Match(fileName, pattern);
        if (match.Success && match.Groups.Count >= 3)
        {
            return match.Groups[1].Value + match.Groups[2].Value;
        }
        return fileName;
    }

    public static void PurgeTimerCallback(Object stateInfo)
    {
        PurgeOldAutoSaveFiles();
    }

    /// <summary>
    /// Runs at most once per calendar day: it does nothing if the stored purge date is today or
    /// later. It deletes files of every document whose name timestamp is older than
    /// AutoSaveOldestToKeep days; with 7 at noon, that is anything stamped before noon seven days
    /// earlier. Files without a parseable stamp are kept. Any exception silently ends the loop, yet
    /// the purge date is still set to today.
    /// </summary>
    private static void PurgeOldAutoSaveFiles()
    {
        DateTime purgeDate = DateTime.Today;
        if (purgeDate.CompareTo(_settings.AutoSaveLastPurgeDate) <= 0)
        {
            return;
        }
        DateTime oldestDate = DateTime.Now.AddDays(-_settings.AutoSaveOldestToKeep);

        string autoSaveFolder = _settings.AutoSaveFolder;
        try
        {
            foreach (string fileName in Directory.EnumerateFiles(autoSaveFolder, "*.project"))
            {
                DateTime? dt = DateTimeFromAutoSaveFileName(fileName);

                if (dt.HasValue && dt.Value.CompareTo(oldestDate) < 0)
                {
                    FileUtilities.DeleteFile(fileName);
                }
            }
        }
        catch
        {
        }
        _settings.AutoSaveLastPurgeDate = DateTime.Today;
    }

    /// <summary>
    /// Keeps only the newest AutoSaveFilesToKeep copies for this document's prefix. The pattern
    /// needs a backslash right before the prefix, so 'Shirt' does not match 'My Shirt' files.
    /// Sorting puts the oldest first, so with 7 matches and a limit of 5 the first 2 are deleted.
    /// An IOException stops deletion at that file and any other exception ends the step; both
    /// return false.
    /// </summary>
    static bool DeleteExcessAutoSaveFiles(Document document)
    {
        bool result = true;
        string pattern = @".*\\" + Regex.Escape(GetAutoSaveFilePrefix(document)) + @" \d{4}-\d{2}-\d{2} \d{2}-\d{2}-\d{2}\.project";
        string autoSaveFolder = _settings.AutoSaveFolder;
        var autoSaveFileNames = new System.Collections.Generic.List<string>();
        try
        {
            autoSaveFileNames.AddRange(from fileName in Directory.EnumerateFiles(autoSaveFolder, "*.project")
                                       select new {fileName, match = Regex.Match(fileName, pattern)} into r
                                       where r.match.Success
                                       select r.fileName);
            if (autoSaveFileNames.Count > _settings.AutoSaveFilesToKeep)
            {
                autoSaveFileNames.Sort();
                try
                {
                    foreach (string fileName in autoSaveFileNames.Take(autoSaveFileNames.Count - _settings.AutoSaveFilesToKeep))
                    {
                        File.Delete(fileName);
                    }
                }
                catch (IOException)
                {
                    result = false;
                }
            }
        }
        catch
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Compares the file's directory with the folder setting ordinally and ignoring case. A file in
    /// a subfolder does not match, nor does a setting with a trailing separator. A root path has a
    /// null directory and gives false.
    /// </summary>
    public static bool FileNameIsInAutoSaveFolder(string fileName)
    {
        var directoryName = Path.GetDirectoryName(fileName);
        return directoryName != null && directoryName.Equals(_settings.AutoSaveFolder, StringComparison.OrdinalIgnoreCase);
    }

    #endregion
    
    #region Loading source support

    /// <summary>
    /// Sets source.AutoSaveProjectData only for a zip that holds an entities entry, and leaves it
    /// null otherwise. The pattern id, read only when its entry is exactly 16 bytes, and the
    /// background settings are optional and default to Guid.Empty and null. All exceptions are
    /// swallowed, and the result is assigned only after its initializer has finished, so a failed
    /// read also leaves null.
    /// </summary>
    public static void ReadAutoSavePatternEditorData(LoadingSource source)
    {
        try
        {
            source.AutoSaveProjectData = null;

            if (FileUtilities.HasZipHeader(source.FileName))
            {
                using (var sr = FileUtilities.CallabexOpenStream(source.FileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Stream s = sr.Stream;

                    using (ZipArchive archive = new ZipArchive(s, ZipArchiveMode.Read))
                    {
                        Boolean isAutoSavedFromPatternEditorV2 = true;

                        ZipArchiveEntry entry = archive.GetEntry(Entities2EntryName);
                        if (entry == null)
                        {
                            isAutoSavedFromPatternEditorV2 = false;
                            entry = archive.GetEntry(EntitiesEntryName);
                        }
                        if (entry == null)
                        {
                            return;
                        }
                        using (var entityStream = entry.Open())
                        {
                            Guid autoSavedPatternId = Guid.Empty;
                            ZipArchiveEntry patternIdEntry = archive.GetEntry(PatternIdEntryName);
                            if ((patternIdEntry != null) && (patternIdEntry.Length == autoSavedPatternId.ToByteArray().Length))
                            {
                                using (var patternIdStream = patternIdEntry.Open())
                                {
                                    var bytes = new byte[autoSavedPatternId.ToByteArray().Length];
                                    if (patternIdStream.Read(bytes, 0, bytes.Length) == bytes.Length)
                                    {
                                        autoSavedPatternId = new Guid(bytes);
                                        Debug.Assert(autoSavedPatternId != Guid.Empty);
                                    }
                                }
                            }

                            BackgroundPhoto backgroundPhoto = null;
                            ZipArchiveEntry backgroundImageSettingsEntry = archive.GetEntry(BackgroundImageSettingsEntryName);
                            if (backgroundImageSettingsEntry != null)
                            {
                                using (Stream backgroundImageSettingsStream = backgroundImageSettingsEntry.Open())
                                {
                                    backgroundPhoto = BackgroundPhotoFileUtility.ReadBackgroundPhoto(backgroundImageSettingsStream);
                                }
                            }

                            source.AutoSaveProjectData = new AutoSaveProjectData
                                {
                                    AutoSavedFromPatternEditorV2 = isAutoSavedFromPatternEditorV2,
                                    AutoSavedEntityCollection = Operations.Read<EntityCollection>(entityStream),
                                    AutoSavedPatternId = autoSavedPatternId,
                                    BackgroundPhoto = backgroundPhoto,
                                };
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }        

    /// <summary>
    /// Writes nothing when there is no pattern or it has no entities, so the reader then finds no
    /// entities entry. The pattern id (16 bytes) is written only when it is not empty, and the
    /// background settings only when given; the reader looks up each entry by name.
    /// </summary>
    public static void WriteAutoSavePatternEditorData(ZipArchive archive, Pattern editablePattern, BackgroundPhoto backgroundImageInfo, Guid idOfPatternBeingEdited)
    {
        if ((editablePattern == null) || (editablePattern.Entities.Count == 0))
        {
            return;
        }

        using (Stream stream = archive.CreateEntry(Entities2EntryName).Open())
        {
            Operations.Write(editablePattern.Entities, stream);
        }

        if (idOfPatternBeingEdited != Guid.Empty)
        {
            using (Stream stream = archive.CreateEntry(PatternIdEntryName).Open())
            {
                byte[] bytes = idOfPatternBeingEdited.ToByteArray();
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        if (backgroundImageInfo != null)
        {
            using (Stream stream = archive.CreateEntry(BackgroundImageSettingsEntryName).Open())
            {
                BackgroundPhotoFileUtility.WriteBackgroundPhoto(stream, backgroundImageInfo);
            }
        }
    }

    #endregion
}
