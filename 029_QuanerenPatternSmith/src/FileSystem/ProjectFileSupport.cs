/*
 * Writes a project document into a zip archive together with its preview image, templates, cached
 * nest images, vision transform and non-system fonts. SaveProject always creates the archive anew
 * and carries data over from the previous file. When saving over that same file, it reads from a
 * temporary copy instead. Afterwards it updates the document's file name, watcher, recent list and
 * background photo links on the UI dispatcher thread. Both writing methods turn off the document's
 * file watcher while they run and turn it back on in a finally block.
 */
using Quaneren.Conversion.Project;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Vision;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.ProjectEditing;
using Unity;
using FontFamily = System.Drawing.FontFamily;

namespace Quaneren.PatternSmith.FileSystem
{
    public static class ProjectFileSupport
    {
        private const string FontFileType = ".ttf";
        /// <summary>
        /// Embedded fonts are searched for only in this fixed folder and in the per-user fonts
        /// folder under LocalApplicationData.
        /// </summary>
        private const string FontFolderLocation = @"C:\Windows\Fonts\";
        private static string UserFontFolderLocation =>
            Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Microsoft\Windows\Fonts");

        /// <summary>
        /// 640 x 400 pixels, used both for the preview.png entry and for the preview bitmap saved
        /// with the project.
        /// </summary>
        public static readonly Size PreviewImageSize = new Size(640, 400);

        private static LogHelper LogHelper => ApplicationContainer.LogHelper;

        /// <summary>
        /// Returns true when preview.png already exists and forceUpdate is false, or after
        /// rendering it. Any exception, such as a missing or non-zip file, yields false. If
        /// previewCache is supplied, its entry for fileName is removed, so the next lookup loads
        /// the new image.
        /// </summary>
        public static bool RenderDocumentPreviewToProjectArchive(ProjectDocument document,
                                                                 string fileName = null,
                                                                 Dictionary<string, ImageSource> previewCache = null,
                                                                 bool forceUpdate = false)
        {
            try
            {
                document.SetWatcherEnabled(false);

                // A null or empty fileName falls back to the document's own file.
                if (string.IsNullOrEmpty(fileName))
                    fileName = document.FileName;

                var previewExists = false;
                if (!forceUpdate)
                {
                    // The archive is opened only to look for the entry, and it is closed before
                    // rendering opens the file again.
                    using (var callabexRslt = FileUtilities.CallabexOpenStream(fileName))
                    using (var archive = new ZipArchive(callabexRslt.Stream))
                    {
                        if (archive.GetEntry("preview.png") != null)
                            previewExists = true;
                    }
                }

                if (previewExists)
                    return true;

                // The preview is drawn with the tool collection resolved from the container and
                // the current nest settings.
                ArchiveUtility.RenderProjectToArchive(document.Project, ApplicationContainer.Default.Resolve<IToolCollectionSource>(), AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>(), fileName, "preview.png", PreviewImageSize);
                previewCache?.Remove(fileName);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                document.SetWatcherEnabled(true);
            }
        }

        /// <summary>
        /// A project opened from a captured image (.jpg / .cadshotimage) gets its preview picture rendered once
        /// the pattern is in place; a document with no file of its own yet has no archive to take it.
        /// </summary>
        public static void AddCapturedImageCartouche(ProjectDocument document, string capturedImageFileName)
        {
            // Nothing is rendered for an unsaved document or one whose file no longer exists.
            // Passing forceUpdate as true replaces any existing preview.
            if (string.IsNullOrEmpty(document.FileName) || !File.Exists(document.FileName))
                return;

            RenderDocumentPreviewToProjectArchive(document, null, null, true);
        }

        /// <summary>
        /// Runs after the archive is closed. With updateDocName set, the document takes the new
        /// path, watches it again and is added to the recent projects. The recent-item preview is
        /// refreshed in every case. Recovery and autosave writes leave background photos attached
        /// where they already are.
        /// </summary>
        private static void UpdateDocumentItems(string projectFileName, ProjectDocument document, RecentItemManager recentItemManager, bool inRecovery, bool updateDocName, bool inAutoSave, BitmapSource previewBitmap)
        {
            if (updateDocName)
            {
                document.FileName = projectFileName;
                document.SetupWatcher();
                recentItemManager?.AddToRecentProjects(projectFileName);
            }
            recentItemManager?.UpdateRecentPreview(document, previewBitmap);

            if (!inRecovery && !inAutoSave)
            {
                // Patterns whose BackgroundId is Guid.Empty are skipped even when they have a
                // photo.
                document.Project.Patterns.Where(pattern => pattern.BackgroundPhoto != null
                                                           && pattern.BackgroundId != Guid.Empty)
                                         .ForEach(pattern =>
                                         {
                                             // Because the background photo will have been assigned a cached location at this point
                                             // Reassign it to the project archive so it will be properly cached the next time the file is open
                                             pattern.BackgroundPhoto.AttachPhotoToProject(projectFileName);
                                         });
            }
        }

        /// <summary>
        /// In recovery mode a failure is rethrown to the caller. Otherwise the failure is reported
        /// and the method returns false. Saving over the current archive first copies it to
        /// name.tmp. That copy keeps its images and other entries readable while FileMode.Create
        /// overwrites the original.
        /// </summary>
        public static bool SaveProject(string projectFileName,
                                       ProjectDocument document,
                                       RecentItemManager recentItemManager = null,
                                       bool inRecovery = false,
                                       bool updateDocName = false,
                                       bool inAutoSave = false)
        {
            var success = true;

            // Set up move for old VS data so it doesn't get deleted
            var tempOldName = string.Empty;
            // oldFileName becomes the source for carried-over data. It is emptied when the current
            // file is not a Quaneren archive, and it is swapped for the .tmp copy when saving in
            // place. Otherwise it stays the existing file, so saving from a to b reads old entries
            // from a.
            var oldFileName = document.FileName;

            Pattern editablePattern = null;
            BackgroundPhoto backgroundImageInfo = null;
            var project = document.Project;
            BitmapSource previewBitmap = null;
            var idOfPatternBeingEdited = Guid.Empty;

            try
            {
                document.SetWatcherEnabled(false);

                // Autosave can run off the UI thread, so editor state, the deep clone and the
                // preview bitmap are all taken on the dispatcher thread, either directly or
                // through Invoke. The rest of the save then works on the clone rather than the
                // live project.
                if (inAutoSave)
                {
                    if (Application.Current.Dispatcher?.Thread == Thread.CurrentThread)
                    {
                        GetEditorAutoSaveInfo(out editablePattern, out backgroundImageInfo, out idOfPatternBeingEdited);

                        // make a deep clone of project, call GetBitmapSource
                        project = project.DeepClone();
                        previewBitmap = ProjectUtilities.GetBitmapSource(project, PreviewImageSize, ApplicationContainer.Default.Resolve<IToolCollectionSource>(), AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>());
                    }
                    else
                    {
                        Application.Current.Dispatcher?.Invoke(() =>
                        {
                            GetEditorAutoSaveInfo(out editablePattern, out backgroundImageInfo, out idOfPatternBeingEdited);

                            // make a deep clone of project, call GetBitmapSource
                            project = project.DeepClone();
                            previewBitmap = ProjectUtilities.GetBitmapSource(project, PreviewImageSize, ApplicationContainer.Default.Resolve<IToolCollectionSource>(), AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>());
                        });
                    }
                }

                if (!FileUtilities.IsQuanerenArchive(oldFileName))
                    oldFileName = string.Empty;
                else if (projectFileName.Equals(oldFileName, StringComparison.CurrentCultureIgnoreCase)
                        && FileUtilities.HasZipHeader(projectFileName))
                {
                    // Make a temp copy of the old VS Image set so it doesn't get deleted
                    tempOldName = $"{projectFileName}.tmp";
                    // The copy overwrites any .tmp file left from an earlier run.
                    File.Copy(projectFileName, tempOldName, true);
                    oldFileName = tempOldName;
                }

                // Write the image data to file
                using (var callabexRslt = FileUtilities.CallabexOpenStream(projectFileName, FileMode.Create, FileAccess.ReadWrite))
                using (var archive = new ZipArchive(callabexRslt.Stream, ZipArchiveMode.Create))
                {
                    // Save the project images
                    ProjectFileUtility.SaveProjectImages(projectFileName, archive, project, oldFileName);

                    // Save the project file
                    if (!inAutoSave)
                        previewBitmap = ProjectUtilities.GetBitmapSource(project, PreviewImageSize, ApplicationContainer.Default.Resolve<IToolCollectionSource>(), AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>());
                    // During autosave, previewBitmap comes from the dispatcher block. Otherwise it
                    // comes from the render just above. Either way it is ready before the project
                    // entry is written.
                    ProjectFileUtility.SaveAsProject(archive, project, previewBitmap);

                    // Save the rest of the files
                    SaveTemplatesData(document, archive, oldFileName);
                    // Each of these writes uses the document's own temporary data or oldFileName.
                    // When oldFileName is empty, nothing is carried over from an earlier archive.
                    SaveNestImages(document, archive, oldFileName);
                    SaveVisionSystemTransform(archive, oldFileName);
                    SaveNonSystemFonts(archive, project);

                    // save editors if doc autosave
                    if (inAutoSave) AutoSave.WriteAutoSavePatternEditorData(archive, editablePattern, backgroundImageInfo, idOfPatternBeingEdited);
                }

                // UpdateDocumentItems changes the document and the recent list, so it runs on the
                // dispatcher thread. When there is no dispatcher, it runs on the current thread.
                if (Application.Current.Dispatcher == null 
                    || Application.Current.Dispatcher.Thread == Thread.CurrentThread)
                    UpdateDocumentItems(projectFileName, document, recentItemManager, inRecovery, updateDocName, inAutoSave, previewBitmap);
                else
                    Application.Current.Dispatcher?.Invoke(() => UpdateDocumentItems(projectFileName, document, recentItemManager, inRecovery, updateDocName, inAutoSave, previewBitmap ));

                // Delete VS data
                if (!string.IsNullOrEmpty(tempOldName))
                    FileUtilities.DeleteFile(tempOldName);
            }
            catch (Exception exception)
            {
                // On failure, the .tmp copy is moved back to the project path in place of the
                // partly written archive.
                success = false;

                // Restore old VS data
                if (!string.IsNullOrEmpty(tempOldName))
                {
                    // Remove the .tmp extension
                    FileUtilities.MoveFile(tempOldName, projectFileName);
                }

                // if inRecovery, we should bail because we're already in the middle of some error handling
                if (inRecovery)
                    throw;

                // Outside recovery, the exception is reported along with the log file name, and
                // the method returns false.
                ArchiveUtility.ReportSaveException(projectFileName, LogHelper.LogFileName, exception, false);
            }
            finally
            {
                document.SetWatcherEnabled(true);
            }

            return success;
        }

        /// <summary>
        /// Template data still held temporarily for the document takes priority. Only when there is
        /// none is template data copied from the old archive.
        /// </summary>
        private static void SaveTemplatesData(ProjectDocument document, ZipArchive newArchive, string oldFileName = null)
        {
            if (TemplatesUtilities.HasTemporaryTemplatesData(document))
            {
                TemplatesUtilities.MoveTemplateData(document, newArchive, true);
            }
            else if (!string.IsNullOrEmpty(oldFileName)
                     && Templates.Engine.IO.TemplatesEngineFileUtility.HasTemplateData(oldFileName))
            {
                Templates.Engine.IO.TemplatesEngineFileUtility.MoveTemplateData(oldFileName, newArchive);
            }
        }

        /// <summary>
        /// All outputs stay null or empty when no editor window context exists. The pattern being
        /// edited is cloned, the original's PersistentId is recorded, and the background photo is
        /// read only when there is an editable pattern.
        /// </summary>
        private static void GetEditorAutoSaveInfo(out Pattern editablePattern, out BackgroundPhoto backgroundImageInfo, out Guid idOfPatternBeingEdited)
        {
            editablePattern = null;
            backgroundImageInfo = null;
            idOfPatternBeingEdited = Guid.Empty;
            var windowManager = ApplicationContainer.Default.Resolve<EditorWindowManager>();

            var editorWindowContext = windowManager?.EditorWindowContext;
            if (editorWindowContext == null) return;

            editablePattern = editorWindowContext.EditablePattern?.Clone();

            if (editorWindowContext.OriginalPattern != null)
                idOfPatternBeingEdited = editorWindowContext.OriginalPattern.PersistentId;

            if (editablePattern != null)
                backgroundImageInfo = editorWindowContext.PatternEditor.BackgroundPhotoEditor.BackgroundPhoto;
        }

        private static void SaveNestImages(ProjectDocument document, ZipArchive newArchive, string oldFileName = null)
        {
            // The names are collected before the move and passed to TransferImages together with
            // the old archive.
            var fileNames = HideShotUtilities.GetCachedImages(document).Select(f => f.Name).ToList();
            // move document's cached images (generated on the fly when user adds/edits elements or changes settings)
            if (fileNames.Any())
                HideShotUtilities.MoveCachedImagesToArchive(document, newArchive, true);
            // copy images originally loaded with document into this new document
            if (!string.IsNullOrWhiteSpace(oldFileName) && HideShotUtilities.HasHideShotImages(oldFileName))
                HideShotUtilities.TransferImages(oldFileName, document, newArchive, fileNames);
        }

        private static void SaveVisionSystemTransform(ZipArchive newArchive, string oldFileName = null)
        {
            // If we have a calibration file, use it
            var path = VisionSystemConstants.SystemTransformPath;
            // A calibration file on disk takes precedence over one stored in the old archive. If
            // neither exists, no transform entry is written.
            if (File.Exists(path))
            {
                using (var stream = newArchive.CreateEntry(VisionSystemConstants.SystemTransformFileName).Open())
                using (var callabexRslt = FileUtilities.CallabexOpenStream(path))
                {
                    callabexRslt.Stream.CopyTo(stream);
                }
            }
            // Otherwise copy the one from the old archive (if any)
            else if (!string.IsNullOrWhiteSpace(oldFileName) && FileUtilities.HasZipHeader(oldFileName))
            {
                using (var callabexRslt = FileUtilities.CallabexOpenStream(oldFileName))
                using (var archive = new ZipArchive(callabexRslt.Stream))
                {
                    var entry = archive.GetEntry(VisionSystemConstants.SystemTransformFileName);
                    // An old archive without this entry leaves the new archive without one as
                    // well.
                    if (entry == null) return;
                    var newEntry = newArchive.CreateEntry(VisionSystemConstants.SystemTransformFileName);
                    using (var s = entry.Open())
                        using (var n = newEntry.Open())
                            s.CopyTo(n);
                    }
            }
        }

        private static void SaveNonSystemFonts(ZipArchive archive, PresentationProject project)
        {
            // Only fonts marked as non-system are embedded, collected by family name with each
            // name listed once.
            var familyNames = project.Patterns.SelectMany(p => p.Entities.Cast<Entity>().Where(e => e is FontEntity))
                .Cast<FontEntity>().Where(e => !e.Font.IsSystemFont).Select(e => e.Font.FontFamily.Name).Distinct().ToList();

            // Projects without such fonts skip scanning the font folders entirely.
            if (!familyNames.Any())
                return;

            // Get all the available system fonts
            var systemFontFileNames = Directory.GetFiles(FontFolderLocation).Where(f => f.ToLower().EndsWith(FontFileType));

            // Add user fonts
            if (Directory.Exists(UserFontFolderLocation))
                systemFontFileNames = systemFontFileNames.Concat(Directory.GetFiles(UserFontFolderLocation).Where(f => f.ToLower().EndsWith(FontFileType))).ToList();

            // check names of each system font to find custom font names
            var systemFonts = new Dictionary<string, string>();
            // Each .ttf file is loaded into its own collection to read its family name. Keys are
            // full paths, so several files can share one family, and all of them are embedded.
            foreach (var fileName in systemFontFileNames)
            {
                using (var privateFonts = new PrivateFontCollection())
                {
                    privateFonts.AddFontFile(fileName);
                    // Families[0] takes the first family found in the file.
                    systemFonts.Add(fileName, privateFonts.Families[0].Name);
                }
            }

            foreach (var familyName in familyNames)
            {
                // Family names must match exactly. A family with no matching file is left out
                // without error, and each matching file is stored at the archive root under its
                // file name.
                foreach (var key in systemFonts.Where(p => p.Value == familyName).Select(p => p.Key).ToList())
                {
                    var font = new FileInfo(key);
                    ZipFileExtensions.CreateEntryFromFile(archive, key, font.Name);
                }
            }
        }
    }
}
