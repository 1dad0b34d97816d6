/*
 * Loads and saves projects stored as plain XML or as zip archives that hold project.xml,
 * version.xml, auto-nest settings, a preview image, background images and bundled fonts. Loading a
 * zip first extracts its .ttf entries and offers to install fonts the system lacks; if any install
 * succeeds, loading stops and returns no project. Each project that is read then goes through
 * FixPossibleProjectIssues, which runs a fixed sequence of repair passes over patterns, nests and
 * materials. Many passes collect an old-to-new pattern map and apply it with one ReplacePatterns
 * call. Saving writes a new archive, or updates a temporary copy of an existing zip and copies it
 * back; images are written separately by the SaveProjectImages overloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Conversion.Properties;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using GroupingLayer = Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Grouping.Layer;

namespace Quaneren.Conversion.Project
{
  public static class ProjectFileUtility
  {
    private const string FontFileExtension = ".ttf";

    /// <summary>
    /// Collects the family names of the fonts installed on the system, sorted by name, so extracted
    /// font files can be checked against them.
    /// </summary>
    private static IEnumerable<string> GetInstalledFontNames()
    {
      using (InstalledFontCollection installedFontCollection = new InstalledFontCollection())
        return installedFontCollection.Families.Select(f => f.Name).OrderBy(n => n);
    }

    /// <summary>
    /// Loads a single font file into a private collection and tests whether the name of its first
    /// family is among the installed names.
    /// </summary>
    private static bool IsFontInstalled(IReadOnlyCollection<string> fontNames, string fileName)
    {
      using (PrivateFontCollection fontCollection = new PrivateFontCollection())
      {
        fontCollection.AddFontFile(fileName);
        return fontNames.Contains(fontCollection.Families[0].Name);
      }
    }

    /// <summary>
    /// Guards extraction against archive entry names that resolve outside the target folder. For
    /// example, with folder C:\data\Fonts an entry named ..\x.ttf resolves to C:\data\x.ttf, which
    /// lacks the prefix C:\data\Fonts\ and is rejected.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string filePath)
    {
      try
      {
        // An empty or null folder is resolved as the current directory.
        string folderPath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        // The trailing separator stops a sibling such as C:\data\Fonts2\a.ttf from matching the
        // folder C:\data\Fonts.
        if (!folderPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
          folderPath += System.IO.Path.DirectorySeparatorChar;
        return System.IO.Path.GetFullPath(filePath).StartsWith(folderPath, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        // Any path that GetFullPath cannot resolve counts as outside the folder, so that entry is
        // skipped.
        return false;
      }
    }

    /// <summary>
    /// Extracts font entries to the module's Fonts data folder, keeps only those whose family is
    /// not already installed, asks the user once, then opens each kept file and checks whether the
    /// per-user fonts folder gained a file.
    /// </summary>
    private static InstallFontResult InstallFontsFromArchive(ZipArchive archive)
    {
      List<ZipArchiveEntry> fontEntries = archive.Entries.Where(e => FileUtilities.HasExtension(e.Name, FontFileExtension)).ToList();
      // Archives without fonts return None, and loading continues without showing any prompt.
      if (fontEntries.Count == 0)
        return InstallFontResult.None;
      // Names are materialised once so each extracted font is checked against the same snapshot.
      IReadOnlyCollection<string> installedFontNames = GetInstalledFontNames().ToList();
      List<string> missingFontFilePaths = new List<string>();
      string path = Constants.QuanerenPatternSmithModuleDataPath("Fonts", "");
      foreach (ZipArchiveEntry entry in fontEntries)
      {
        using (Stream input = entry.Open())
        {
          // FullName keeps any subfolders inside the archive, so the resolved path is tested
          // before anything is written.
          string fontFilePath = System.IO.Path.Combine(path, entry.FullName);
          if (!ProjectFileUtility.IsPathInsideFolder(path, fontFilePath))
            continue;
          try
          {
            // A failed write is ignored; the installed check below then runs on whatever file is
            // at that path, and a failure there is also ignored.
            using (FileUtilities.OpenStreamResult outputResult = FileUtilities.CallabexOpenStream(fontFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 3, 100, true))
              input.CopyTo(outputResult.Stream);
          }
          catch (Exception)
          {
          }
          try
          {
            // Copies of fonts that are already installed are deleted straight away; only missing
            // ones are kept for the prompt.
            if (!ProjectFileUtility.IsFontInstalled(installedFontNames, fontFilePath))
              missingFontFilePaths.Add(fontFilePath);
            else
              FileUtilities.DeleteFile(fontFilePath);
          }
          catch (Exception)
          {
          }
        }
      }
      if (!missingFontFilePaths.Any())
        return InstallFontResult.None;
      // The singular message is used for one font; otherwise the plural message is formatted with
      // the count, e.g. 3.
      if (UniformMessageBox.ShowConfirmation(missingFontFilePaths.Count == 1 ? Resources.InstallFontConfirmation : string.Format(Resources.InstallFontsConfirmation, missingFontFilePaths.Count), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        return InstallFontResult.Skip;
      // Per-user font folder under LocalApplicationData; its file count is how a successful
      // install is detected.
      string userFontsFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts");
      bool anyInstalled = false;
      foreach (string fontFile in missingFontFilePaths)
      {
        try
        {
          // The folder is counted only while no install has been detected yet; after that the
          // counts are no longer needed and 0 is used.
          int fontCountBefore = !anyInstalled && Directory.Exists(userFontsFolder) ? Directory.EnumerateFiles(userFontsFolder).Count() : 0;
          // The font file is started as a process and the method waits for it to exit before
          // recounting the folder.
          Process process = new Process { StartInfo = { FileName = fontFile } };
          process.Start();
          process.WaitForExit();
          // A higher file count than before the process ran marks the batch as Installed.
          if (!anyInstalled && (Directory.Exists(userFontsFolder) ? Directory.EnumerateFiles(userFontsFolder).Count() : 0) > fontCountBefore)
            anyInstalled = true;
          // The extracted file is deleted after each attempt, whether or not it was installed; any
          // failure in this step skips to the next file.
          FileUtilities.DeleteFile(fontFile);
        }
        catch
        {
        }
      }
      // Skip is returned when the user agreed but no new file showed up in the user fonts folder.
      return anyInstalled ? InstallFontResult.Installed : InstallFontResult.Skip;
    }

    /// <summary>
    /// Reads a project from a zip archive or a plain file, names nameless patterns when importing,
    /// then runs the repair passes. When fonts were just installed, the result carries only that
    /// font status, with a null project and null repair result.
    /// </summary>
    public static LoadAsProjectResults LoadAsProject(
      string fileName,
      bool isImport,
      ToolCollection toolCollection,
      double defaultNestLength)
    {
      PresentationProject project;
      // The zip header, not the extension, decides between the archive path and the plain XML
      // path.
      if (FileUtilities.HasZipHeader(fileName))
      {
        using (FileUtilities.OpenStreamResult inputResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
        {
          using (ZipArchive zipArchive = new ZipArchive(inputResult.Stream))
          {
            ZipArchiveEntry entry = zipArchive.GetEntry("project.xml");
            if (entry == null)
              throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Project file is corrupt. Couldn't find {0}.", "project.xml"));
            // Fonts are handled before project.xml is parsed, so an Installed result returns
            // without reading the project.
            InstallFontResult fontResult = InstallFontsFromArchive(zipArchive);
            if (fontResult == InstallFontResult.Installed)
              return new LoadAsProjectResults(null, fontResult, null);
            using (Stream stream = entry.Open())
              project = Operations.Read<PresentationProject>(stream);
            // Auto-nest settings are read while the archive is still open, since they come from
            // entries in the same zip.
            project.ReadAutoNestSettingsFromArchive(zipArchive);
          }
        }
        project.IsZipFileProject = true;
      }
      else
        project = Operations.Read<PresentationProject>(fileName);
      // Imported patterns with empty names get names built from the file name, before the repair
      // passes run.
      if (isImport)
        ProjectFileUtility.GiveNameToNamelessPatterns(project, fileName);
      // Both load paths reach the repairs; the returned font status is None because Installed
      // returned earlier.
      FixProjectIssuesResult fixProjectIssuesResult = FixPossibleProjectIssues(project, toolCollection, defaultNestLength);
      return new LoadAsProjectResults(project, InstallFontResult.None, fixProjectIssuesResult);
    }

    public static ImageSource LoadPreviewImage(string filepath) => ArchiveUtility.LoadImageFromArchive(filepath, "preview.png");

    /// <summary>
    /// Writes project.xml, version.xml, auto-nest settings and the preview into an open archive. It
    /// works for a new archive in Create mode and for an existing one in Update mode.
    /// </summary>
    public static void SaveAsProject(
      ZipArchive archive,
      PresentationProject project,
      BitmapSource previewBitmapSource = null)
    {
      // In Create mode GetEntry is not supported and there is nothing to replace; in Update mode
      // the old entry is deleted because CreateEntry would otherwise add a second entry with the
      // same name.
      if (archive.Mode != ZipArchiveMode.Create)
        archive.GetEntry("project.xml")?.Delete();
      Stream projectStream = archive.CreateEntry("project.xml").Open();
      Operations.Write(project, projectStream);
      // The entry stream is disposed before the next CreateEntry, because a Create-mode archive
      // allows only one open entry at a time.
      projectStream.Dispose();
      if (archive.Mode != ZipArchiveMode.Create)
        archive.GetEntry("version.xml")?.Delete();
      Stream versionStream = archive.CreateEntry("version.xml").Open();
      ArchiveUtility.WriteVersionInfoToArchive(versionStream);
      versionStream.Dispose();
      // The flag tells the writer whether existing settings entries may be present in the archive.
      project.WriteAutoNestSettingsToArchive(archive, archive.Mode != ZipArchiveMode.Create);
      ArchiveUtility.SaveBitmapToArchive(archive, "preview.png", previewBitmapSource);
    }

    /// <summary>
    /// Saves to a file and returns false instead of throwing; failures are reported through
    /// ArchiveUtility with the log file name.
    /// </summary>
    public static bool SaveAsProject(
      string fileName,
      PresentationProject project,
      LogHelper logHelper,
      bool overwrite,
      BitmapSource previewBitmapSource = null)
    {
      bool saved = true;
      try
      {
        string path = fileName;
        ZipArchiveMode mode = ZipArchiveMode.Create;
        // When an existing zip is not being overwritten, a .tmp copy is updated so its other
        // entries, such as images, are kept and the original stays intact until the copy-back
        // succeeds.
        if (!overwrite && File.Exists(fileName) && FileUtilities.HasZipHeader(fileName))
        {
          path = fileName + ".tmp";
          File.Copy(fileName, path, true);
          mode = ZipArchiveMode.Update;
        }
        if (mode == ZipArchiveMode.Create)
        {
          using (FileUtilities.OpenStreamResult outputResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
          {
            using (ZipArchive archive = new ZipArchive(outputResult.Stream, ZipArchiveMode.Create))
              ProjectFileUtility.SaveAsProject(archive, project, previewBitmapSource);
          }
        }
        else
        {
          using (ZipArchive archive = ZipFile.Open(path, mode))
            ProjectFileUtility.SaveAsProject(archive, project);
        }
        if (mode != ZipArchiveMode.Create)
        {
          // Copies the temp file back over the project with up to five attempts and 250 ms pauses.
          // Setting index to 5 ends the loop on success; the fifth failure rethrows into the outer
          // catch.
          for (int index = 0; index < 5;)
          {
            try
            {
              File.Copy(path, fileName, true);
              index = 5;
            }
            catch
            {
              ++index;
              if (index >= 5)
                throw;
              Thread.Sleep(250);
            }
          }
          // The temp file is removed only after a successful copy-back; if every copy fails it
          // stays on disk.
          File.Delete(path);
        }
        // Marks the project as zip-based only after the whole save has succeeded.
        project.IsZipFileProject = true;
      }
      catch (Exception ex)
      {
        ArchiveUtility.ReportSaveException(fileName, logHelper.LogFileName, ex, false);
        saved = false;
      }
      return saved;
    }

    /// <summary>
    /// Writes one images/ entry per distinct background id. Each image comes from its file on disk,
    /// otherwise from the original archive, otherwise from the zip project the photo came from.
    /// </summary>
    public static void SaveProjectImages(
      string projectFileName,
      ZipArchive projectArchive,
      PresentationProject project,
      string originalProjectFileName,
      ZipArchive originalProjectArchive)
    {
      IEnumerable<Pattern> patterns = project.Patterns;
      if (!patterns.Any())
        return;
      // When the same archive object is passed twice, it is treated as having no original, so
      // images are not copied from the archive into itself.
      if (projectArchive == originalProjectArchive)
        originalProjectArchive = null;
      try
      {
        // Patterns sharing a background id are collapsed to one entry, so each image is stored
        // once; the first pattern seen for an id supplies the paths.
        Dictionary<Guid, BackgroundPhotoFilePaths> dictionary = new Dictionary<Guid, BackgroundPhotoFilePaths>();
        foreach (Pattern pattern in patterns.Where(pattern => pattern.BackgroundPhoto != null && pattern.BackgroundId != Guid.Empty))
        {
          BackgroundPhotoFilePaths photoFilePaths;
          if (!dictionary.TryGetValue(pattern.BackgroundId, out photoFilePaths))
            dictionary[pattern.BackgroundId] = new BackgroundPhotoFilePaths(pattern.BackgroundPhoto.FileName, pattern.BackgroundPhoto.ProjectFilePath);
          else if (photoFilePaths == null && !string.IsNullOrEmpty(pattern.BackgroundPhoto.FileName))
            dictionary[pattern.BackgroundId] = new BackgroundPhotoFilePaths(pattern.BackgroundPhoto.FileName, pattern.BackgroundPhoto.ProjectFilePath);
        }
        // In Update mode every existing images/ entry is deleted, so only backgrounds still in use
        // are written. ToList takes a snapshot because deleting entries changes the Entries
        // collection.
        if (projectArchive.Mode != ZipArchiveMode.Create)
        {
          foreach (ZipArchiveEntry entry in projectArchive.Entries.ToList())
          {
            if (entry.FullName.StartsWith("images/"))
              entry.Delete();
          }
        }
        foreach (KeyValuePair<Guid, BackgroundPhotoFilePaths> photo in dictionary)
        {
          try
          {
          // An image file that still exists on disk is preferred over any archived copy.
          if (!string.IsNullOrEmpty(photo.Value.ImageFileName) && File.Exists(photo.Value.ImageFileName))
          {
            BackgroundPhoto.CreateArchiveEntryWithId(projectArchive, photo.Key, photo.Value.ImageFileName);
          }
          else
          {
            bool imageCopied = false;
            if (originalProjectArchive != null)
              imageCopied = BackgroundPhoto.CreateArchiveEntryWithIdFromArchivedImage(projectArchive, originalProjectArchive, photo.Key, photo.Value.ImageFileName);
            // The photo's own project file is opened only when it is a zip and differs from both
            // the target and the original project files, which were already covered.
            if (!imageCopied && projectFileName != photo.Value.ProjectFileName && (originalProjectFileName != photo.Value.ProjectFileName && FileUtilities.HasZipHeader(photo.Value.ProjectFileName)))
            {
              using (FileUtilities.OpenStreamResult inputResult = FileUtilities.CallabexOpenStream(photo.Value.ProjectFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
              {
                using (ZipArchive sourceArchive = new ZipArchive(inputResult.Stream))
                  BackgroundPhoto.CreateArchiveEntryWithIdFromArchivedImage(projectArchive, sourceArchive, photo.Key, photo.Value.ImageFileName);
              }
            }
          }
          }
          catch (Exception)
          {
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Opens the original project as a read-only archive, if it is a different zip file, and passes
    /// it on as the source for archived images.
    /// </summary>
    public static void SaveProjectImages(
      string projectFileName,
      ZipArchive projectArchive,
      PresentationProject project,
      string originalProjectFilePath)
    {
      if (!project.Patterns.Any())
        return;
      // The paths are compared case-insensitively, so a save to the same file does not open that
      // file a second time as its own source.
      if (projectFileName.Equals(originalProjectFilePath, StringComparison.CurrentCultureIgnoreCase))
        originalProjectFilePath = null;
      if (!string.IsNullOrEmpty(originalProjectFilePath) && FileUtilities.HasZipHeader(originalProjectFilePath))
      {
        using (FileUtilities.OpenStreamResult inputResult = FileUtilities.CallabexOpenStream(originalProjectFilePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
        {
          using (ZipArchive originalArchive = new ZipArchive(inputResult.Stream, ZipArchiveMode.Read))
          {
            ProjectFileUtility.SaveProjectImages(projectFileName, projectArchive, project, originalProjectFilePath, originalArchive);
            // The early return means the null-original overload below runs only when no original
            // archive was opened.
            return;
          }
        }
      }
      ProjectFileUtility.SaveProjectImages(projectFileName, projectArchive, project, null, null);
    }

    /// <summary>
    /// File-based variant: either updates the project zip in place, or writes a fresh archive to a
    /// temp path and moves it over the project file.
    /// </summary>
    [Obsolete("This method is deprecated, use the versions with ZipArchives instead.")]
    public static void SaveProjectImages(
      string fileName,
      PresentationProject project,
      string tempFilePath,
      bool overwriteArchive = false)
    {
      if (!project.Patterns.Any() || fileName == null)
        return;
      // With overwriteArchive the archive is rebuilt at tempFilePath; otherwise fileName itself is
      // opened and updated.
      string path = overwriteArchive ? tempFilePath : fileName;
      try
      {
        using (FileUtilities.OpenStreamResult outputResult = FileUtilities.CallabexOpenStream(path, overwriteArchive ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
        {
          using (ZipArchive projectArchive = new ZipArchive(outputResult.Stream, ZipArchiveMode.Update))
            ProjectFileUtility.SaveProjectImages(path, projectArchive, project, fileName);
        }
        // A failed move is turned into an exception, so the catch below deletes the temp file.
        if (overwriteArchive && !FileUtilities.MoveFile(path, fileName, true))
          throw new Exception();
      }
      catch (Exception)
      {
        // On the in-place path errors are ignored and nothing is cleaned up.
        if (!overwriteArchive)
          return;
        FileUtilities.DeleteFile(path);
      }
    }

    /// <summary>
    /// Applies an entity-collection transform to each pattern; only patterns the delegate reports
    /// as changed are replaced, all in one ReplacePatterns call. Returns whether any pattern
    /// changed.
    /// </summary>
    private static bool MakePatternChanges(
      PresentationProject project,
      MakeEntityCollectionChanges changeMethod)
    {
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        (bool valueChanged, EntityCollection entities) = changeMethod(pattern.Entities);
        if (valueChanged)
          dictionary.Add(pattern, pattern.With(entities: entities));
      }
      if (dictionary.Any())
      {
        project.ReplacePatterns(dictionary);
        return true;
      }
      return false;
    }

    public static bool RemoveOrRepairInvalidEntities(PresentationProject project) => MakePatternChanges(project, e => e.RemoveOrRepairInvalidEntities());

    /// <summary>
    /// The changed flag is not needed here, so the result is discarded.
    /// </summary>
    public static void ConvertTwoPointPolys(PresentationProject project) => MakePatternChanges(project, e => e.Replace2PointPolyWithLine());

    /// <summary>
    /// Font entities whose Font.Name differs from OriginalFontName are rebuilt with a parameterless
    /// With(). Because of Except followed by Concat, the rebuilt entities move to the end of the
    /// pattern's entity order.
    /// </summary>
    public static void RemoveUninstalledFonts(PresentationProject project)
    {
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        List<FontEntity> list = pattern.Entities.OfType<FontEntity>().Where(entity => entity.Font.Name != entity.Font.OriginalFontName).ToList();
        if (list.Any())
        {
          IEnumerable<FontEntity> fontEntities = list.Select(e => e.With());
          IEnumerable<Entity> entities = pattern.Entities.Except<Entity>(list).Concat<Entity>(fontEntities);
          dictionary.Add(pattern, pattern.With(entities: new EntityCollection(entities)));
        }
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// For each persistent id shared by several patterns, the first pattern keeps the id and every
    /// other one gets a new Guid. For example, three patterns sharing an id end up with one
    /// original id and two fresh ones.
    /// </summary>
    public static void FixDuplicatePatternIds(PresentationProject project)
    {
      foreach (Guid id in project.Patterns.GroupBy(p => p.PersistentId).Where(g => g.Count() > 1).Select(g => g.Key).ToList())
      {
        Pattern firstPattern = project.Patterns.First(p => p.PersistentId == id);
        // ToList materialises the matches before ReplacePattern changes the Patterns collection
        // that is being queried.
        foreach (Pattern pattern in project.Patterns.Where(p => p.PersistentId == id && !ReferenceEquals(p, firstPattern)).ToList())
          project.ReplacePattern(pattern, pattern.With(persistedId: Guid.NewGuid()));
      }
    }

    /// <summary>
    /// Ids are tracked across all nests together, so a copy id reused in a different nest is also
    /// caught. Each later occurrence is replaced by its clone, and the clone's id is recorded.
    /// </summary>
    private static void FixDuplicateCopyIds(PresentationProject project)
    {
      // Working lists are indexed in the same order as project.Nests, which the replacement loop
      // below relies on.
      List<List<Copy>> copyLists = project.Nests.Select(nest => new List<Copy>(nest.Copies)).ToList();
      List<Guid> seenIds = new List<Guid>();
      bool anyDuplicate = false;
      foreach (List<Copy> copies in copyLists)
      {
        for (int index = 0; index < copies.Count; ++index)
        {
          Copy copy = copies[index];
          if (!seenIds.Contains(copy.Id))
          {
            seenIds.Add(copy.Id);
          }
          else
          {
            anyDuplicate = true;
            Copy clonedCopy = copy.Clone();
            copies[index] = clonedCopy;
            seenIds.Add(clonedCopy.Id);
          }
        }
      }
      if (!anyDuplicate)
        return;
      for (int index = 0; index < project.Nests.Count; ++index)
      {
        Nest nest = project.Nests[index];
        // Nests with no copies are left as they are; the others are replaced with their working
        // list even if nothing in that nest changed.
        if (nest.Copies.Any())
          project.ReplaceNest(nest, nest.With(copies: copyLists[index]));
      }
    }

    /// <summary>
    /// Within each pattern the first entity carrying a repeated persistent id keeps it, and later
    /// ones get new Guids. For example, ids [X, X, X]: the first X is recorded and kept, and the
    /// next two are replaced.
    /// </summary>
    public static void FixDuplicateEntityIds(PresentationProject project)
    {
      List<Guid> duplicateIds = new List<Guid>();
      // duplicateIds is shared across patterns. Once an id has been seen duplicated in one
      // pattern, every copy of it in a later pattern that also repeats it is flagged, including
      // the first copy.
      Func<Entity, Pattern, bool> isDuplicate = (entity, pattern) =>
      {
        if (pattern.Entities.Count(e => e.PersistentId == entity.PersistentId) <= 1)
          return false;
        if (duplicateIds.Contains(entity.PersistentId))
          return true;
        duplicateIds.Add(entity.PersistentId);
        return false;
      };
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        List<Entity> list = pattern.Entities.Where(e => isDuplicate(e, pattern)).ToList();
        if (list.Any())
        {
          // Renamed entities are appended after the unchanged ones, so their position in the
          // collection changes.
          IEnumerable<Entity> entities = list.Select(e => e.With(persistentId: Guid.NewGuid()));
          dictionary.Add(pattern, pattern.With(entities: new EntityCollection(pattern.Entities.Except<Entity>(list).Concat<Entity>(entities))));
        }
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// Entities that FiducialLayer reports as unsupported on the fiducial layer are rebuilt through
    /// SetEntityAsFiducial with both flags false, and are added after the untouched entities.
    /// </summary>
    public static void CheckForInvalidFiducialEntities(PresentationProject project)
    {
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        List<Entity> list = pattern.Entities.Where(FiducialLayer.IsUnsupportedEntityWithFiducialLayer).ToList();
        if (list.Any())
        {
          EntityCollection entities = new EntityCollection(pattern.Entities.Except<Entity>(list));
          foreach (Entity reference in list)
            entities.Add(FiducialLayer.SetEntityAsFiducial(reference, false, false));
          dictionary.Add(pattern, pattern.With(entities: entities));
        }
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// Removes every GroupingLayer (the presentation grouping layer type) from entities' secondary
    /// layers and keeps their other secondary layers in order.
    /// </summary>
    public static void CheckForLegacySecondaryLayers(PresentationProject project)
    {
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        List<Entity> list = pattern.Entities.Where(e => e.SecondaryLayers.Any(l => l is GroupingLayer)).ToList();
        if (list.Any())
        {
          EntityCollection entities = new EntityCollection(pattern.Entities.Except<Entity>(list));
          foreach (Entity entity in list)
            entities.Add(entity.With(secondaryLayers: new ReadOnlyCollection<Layer>(entity.SecondaryLayers.Where(l => !(l is GroupingLayer)).ToList())));
          dictionary.Add(pattern, pattern.With(entities: entities));
        }
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// A spline marked closed whose start and end are more than 0.011 apart gets its first control
    /// point appended and is rebuilt as closed. For example, points P0, P1, P2 become P0, P1, P2,
    /// P0.
    /// </summary>
    public static void FixInvalidClosedSplines(PresentationProject project)
    {
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        List<SplineEntity> list = pattern.Entities.Where(entity => entity is SplineEntity spline && spline.IsClosed && !spline.Start.IsWithinCircle(spline.End, 0.011)).Cast<SplineEntity>().ToList();
        if (list.Any())
        {
          EntityCollection entities = new EntityCollection(pattern.Entities.Except<Entity>(list));
          foreach (SplineEntity splineEntity in list)
          {
            List<Point2d> controlPoints = splineEntity.Geometry.ControlPoints.ToList();
            controlPoints.Add(controlPoints[0]);
            entities.Add(splineEntity.WithGeometry(new Spline2d(controlPoints, true)));
          }
          dictionary.Add(pattern, pattern.With(entities: entities));
        }
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// Splits Bezier groups where consecutive curves do not join smoothly: the direction into the
    /// end of one curve is compared with the direction out of the start of the next.
    /// </summary>
    public static void BreakAtInvalidBezierHandles(PresentationProject project)
    {
      Func<BezierGroupEntity, EntitySplitResult> splitBezier = (BezierGroupEntity entity) =>
      {
        List<Bezier2d> list = entity.Geometry.Curves.OfType<Bezier2d>().ToList();
        List<int> splitIndices = new List<int>();
        for (int index = 0; index < list.Count - 1; ++index)
        {
          Point2d endDirection = (list[index].End - list[index].EndHandle).Unit();
          Point2d startDirection = (list[index + 1].StartHandle - list[index + 1].Start).Unit();
          // A split index counts control points: each cubic adds three points after the shared
          // start, so a break between curves 0 and 1 is at index 3, and between curves 1 and 2 at
          // index 6.
          if (Point2d.AngleBetween(endDirection, startDirection) > 0.001)
            splitIndices.Add((index + 1) * 3);
        }
        // Groups with no breaks are wrapped in a None result, which the loop below skips.
        return !splitIndices.Any() ? new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity>()
        {
          entity
        }) : entity.Split(splitIndices.ToArray());
      };
      Dictionary<Pattern, Pattern> dictionary = new Dictionary<Pattern, Pattern>();
      foreach (Pattern pattern in project.Patterns)
      {
        Dictionary<BezierGroupEntity, List<ContinuousEntity>> splits = new Dictionary<BezierGroupEntity, List<ContinuousEntity>>();
        foreach (BezierGroupEntity bezierGrp in pattern.Entities.OfType<BezierGroupEntity>())
        {
          EntitySplitResult entitySplitResult = splitBezier(bezierGrp);
          if (entitySplitResult.Type != EntitySplitResult.SplitType.None)
            splits.Add(bezierGrp, entitySplitResult.Result.ToList());
        }
        if (splits.Any())
          dictionary.Add(pattern, pattern.With(entities: new EntityCollection(pattern.Entities.Except<Entity>(splits.Keys).Concat<Entity>(splits.Values.SelectMany(v => v)))));
      }
      if (!dictionary.Any())
        return;
      project.ReplacePatterns(dictionary);
    }

    /// <summary>
    /// Moves each pattern's geometry so its bounds centre at the origin and shifts Location by the
    /// same amount turned through the pattern's rotation, so the pattern does not move in project
    /// space. Centres within 0.011 of the origin are left alone.
    /// </summary>
    public static void RecenterPatterns(PresentationProject project)
    {
      Dictionary<Pattern, Pattern> replacements = new Dictionary<Pattern, Pattern>();
      // Offsets are keyed by persistent id so nest copies, which refer to their source pattern,
      // can be shifted by the same amount.
      Dictionary<Guid, Point2d> offsets = new Dictionary<Guid, Point2d>();
      foreach (Pattern pattern in project.Patterns)
      {
        Point2d center = pattern.GetBounds().Center;
        if (!center.IsWithinCircle(Point2d.Zero, 0.011))
        {
          replacements.Add(pattern, pattern.CenterEntities().With(location: pattern.Location + center.Rotate(pattern.Rotation)));
          offsets.Add(pattern.PersistentId, center);
        }
      }
      if (!replacements.Any())
        return;
      // ReplacePatterns returns a result whose Nests map each affected old nest to its new one;
      // copies are adjusted on the new nests.
      foreach (KeyValuePair<Nest, Nest> nestReplacement in project.ReplacePatterns(replacements).Nests)
      {
        List<Copy> copyList = new List<Copy>();
        foreach (Copy copy in nestReplacement.Value.Copies)
        {
          Point2d offset;
          if (offsets.TryGetValue(copy.Source.PersistentId, out offset))
          {
            Transform2d transform2d = new Transform2d();
            transform2d.Rotate(copy.Rotation);
            // Any flip flag negates the matching axis of the offset. For example, with no rotation
            // and an X flip, offset (10, 5) becomes (-10, 5), so the placed outline stays where it
            // was.
            if (copy.Flip > Axis.None)
            {
              double scaleX = copy.Flip.HasFlag(Axis.X) ? -1.0 : 1.0;
              double scaleY = copy.Flip.HasFlag(Axis.Y) ? -1.0 : 1.0;
              transform2d.Scale(scaleX, scaleY);
            }
            copyList.Add(copy.WithLocation(copy.Location + transform2d.Transform(offset)));
          }
          else
            copyList.Add(copy);
        }
        project.ReplaceNest(nestReplacement.Value, nestReplacement.Value.With(copies: copyList));
      }
    }

    /// <summary>
    /// Roll templates whose pattern has horizontal stripes have their edge spacing set to zero.
    /// </summary>
    public static void CorrectMaterialEdgeSpacing(PresentationProject project)
    {
      foreach (RollTemplate key in project.Materials.Templates.OfType<RollTemplate>())
      {
        if (key.Pattern.HasHorizontalStripePattern)
          project.ReplaceMaterialTemplate(key, key.WithEdgeSpacing(new NonnegativeDouble(0.0, 1.0E-05)));
      }
    }

    /// <summary>
    /// Finds the first template whose MaterialId is shared with another template and returns that
    /// other template. For [A, B] both with id m, checking A returns B.
    /// </summary>
    private static MaterialTemplate GetDuplicateMaterial(List<MaterialTemplate> templates)
    {
      foreach (MaterialTemplate template in templates)
      {
        MaterialTemplate t = template;
        List<MaterialTemplate> list = templates.Except<MaterialTemplate>(new MaterialTemplate[1]
        {
          t
        }).Where<MaterialTemplate>(t1 => t1.MaterialId == t.MaterialId).ToList<MaterialTemplate>();
        if (list.Count != 0)
          return list.First<MaterialTemplate>();
      }
      return null;
    }

    /// <summary>
    /// Repairs one duplicate per call and records old-to-new in changes; returns false when no
    /// duplicate remains.
    /// </summary>
    private static bool ValidateAndCorrectMaterials(
      List<MaterialTemplate> templates,
      Dictionary<MaterialTemplate, MaterialTemplate> changes)
    {
      MaterialTemplate duplicateMaterial = ProjectFileUtility.GetDuplicateMaterial(templates);
      if (duplicateMaterial == null)
        return false;
      // If the duplicate's friendly name is already used as some template's id, a new id is drawn
      // from the id-based generator, starting at index 2, until it matches no MaterialId.
      if (templates.Any<MaterialTemplate>(t => t.MaterialId == duplicateMaterial.FriendlyName))
      {
        IndexedNameGenerator nameGenerator = new IndexedNameGenerator(duplicateMaterial.MaterialId + "-{0}", 2);
        string nextId = nameGenerator.GetNextName();
        while (templates.Any<MaterialTemplate>(t => t.MaterialId == nextId))
          nextId = nameGenerator.GetNextName();
        MaterialTemplate materialTemplate = duplicateMaterial.WithMaterialId(nextId);
        int index = templates.IndexOf(duplicateMaterial);
        if (index != -1)
          templates[index] = duplicateMaterial.WithMaterialId(nextId);
        else
          templates.Add(materialTemplate);
        changes.Add(duplicateMaterial, materialTemplate);
      }
      else
      {
        // Otherwise the friendly name is free as an id and becomes the duplicate's new MaterialId.
        MaterialTemplate materialTemplate = duplicateMaterial.WithMaterialId(duplicateMaterial.FriendlyName);
        int index = templates.IndexOf(duplicateMaterial);
        if (index != -1)
          templates[index] = materialTemplate;
        else
          templates.Add(materialTemplate);
        changes.Add(duplicateMaterial, materialTemplate);
      }
      return true;
    }

    /// <summary>
    /// Repeats the one-duplicate repair until none is found, then rebuilds the material instances
    /// of changed templates and applies templates and instances together.
    /// </summary>
    public static void ValidateAndCorrectMaterials(PresentationProject project)
    {
      List<MaterialTemplate> templates = project.Materials.Templates.ToList<MaterialTemplate>();
      Dictionary<MaterialTemplate, MaterialTemplate> changes = new Dictionary<MaterialTemplate, MaterialTemplate>();
      bool changed = ProjectFileUtility.ValidateAndCorrectMaterials(templates, changes);
      // Each pass gives one duplicate an id no template had, and the loop stops once
      // GetDuplicateMaterial finds nothing.
      while (changed)
        changed = ProjectFileUtility.ValidateAndCorrectMaterials(templates, changes);
      List<MaterialInstance> instances = project.Materials.Instances.ToList<MaterialInstance>();
      Dictionary<MaterialInstance, MaterialInstance> materialInstanceReplacements = new Dictionary<MaterialInstance, MaterialInstance>();
      foreach (MaterialInstance instance in project.Materials.Instances.ToList<MaterialInstance>())
      {
        // Instances are matched to changes by their original template. They are rebuilt as
        // RollInstance, so a non-roll instance matched here would throw on the cast.
        KeyValuePair<MaterialTemplate, MaterialTemplate> keyValuePair = changes.FirstOrDefault(p => p.Key.Equals(instance.Template));
        if (keyValuePair.Value != null)
        {
          RollInstance rollInstance = (RollInstance) instance;
          MaterialInstance replacementInstance = new RollInstance(keyValuePair.Value, rollInstance.Length, rollInstance.Flaws);
          // The index is looked up in the project's list, which is in the same order as the copied
          // instances list, so the replacement keeps its position.
          int index = project.Materials.Instances.IndexOf(instance);
          if (index != -1)
          {
            instances[index] = replacementInstance;
          }
          else
          {
            instances.Remove(instance);
            instances.Add(replacementInstance);
          }
          materialInstanceReplacements.Add(instance, replacementInstance);
        }
      }
      project.ReplaceMaterials(instances, materialInstanceReplacements, templates);
    }

    /// <summary>
    /// Names are the file name without extension plus a counter from 1. For example, importing
    /// shirt.dxf with two nameless patterns gives shirt 1 and shirt 2.
    /// </summary>
    public static void GiveNameToNamelessPatterns(PresentationProject project, string fileName)
    {
      int num = 0;
      string withoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);
      foreach (Pattern pattern in project.Patterns.Where<Pattern>(p => string.IsNullOrEmpty(p.Name)).ToList<Pattern>())
        project.ReplacePattern(pattern, pattern.With(name: withoutExtension + " " + (++num).ToString()));
    }

    /// <summary>
    /// Moves entities, seams, notches and anchors onto layers whose tool process type suits them.
    /// First throws unless the tool map holds at least one Notch, one Cut and one Mark tool.
    /// </summary>
    public static void FixIncompatibleProcessTypesInProject(PresentationProject project, ToolCollection toolCollection)
    {
      ToolMap toolMap = new ToolMap(project.ToolReferences, toolCollection);
      Quaneren.Core.Plotting.Tool extendedNotchTool = toolMap.Values.First(t => t.ProcessType == ProcessType.Notch);
      Layer extendedNotchLayer = toolMap.GetLayer(extendedNotchTool);
      Quaneren.Core.Plotting.Tool cutAlgorithmTool = toolMap.Values.First(t => t.ProcessType == ProcessType.Cut);
      Layer cutAlgorithmLayer = toolMap.GetLayer(cutAlgorithmTool);
      Quaneren.Core.Plotting.Tool markLineTool = toolMap.Values.First(t => t.ProcessType == ProcessType.Mark);
      Layer markLineLayer = toolMap.GetLayer(markLineTool);
      foreach (Pattern pattern in project.Patterns)
      {
        Dictionary<Entity, Entity> dictionary = new Dictionary<Entity, Entity>();
        foreach (Entity originalEntity in pattern.Entities)
        {
          List<ProcessType> processTypesByEntityType = ProcessTypeUtilities.GetProcessTypesByEntityType(originalEntity.GetType()).ToList();
          Entity updatedEntity = originalEntity;
          Quaneren.Core.Plotting.Tool entityTool;
          // An entity on an unmapped layer, or on a tool whose process type is not allowed for its
          // entity type, goes to the layer of the Notch-type tool.
          if (toolMap.TryGetValue(originalEntity.Layer, out entityTool))
          {
            if (!processTypesByEntityType.Contains(entityTool.ProcessType))
              updatedEntity = updatedEntity.With(extendedNotchLayer);
          }
          else
            updatedEntity = updatedEntity.With(extendedNotchLayer);
          if (updatedEntity is ContinuousEntity continuousEntity && continuousEntity.HasSeam)
          {
            Quaneren.Core.Plotting.Tool seamTool;
            // The seam's tool is checked against the process types allowed for the owning entity's
            // type; if it fails, or the seam's layer is unmapped, the seam goes to the Cut tool's
            // layer.
            if (toolMap.TryGetValue(continuousEntity.Seam.Layer, out seamTool))
            {
              if (!processTypesByEntityType.Contains(seamTool.ProcessType))
                updatedEntity = continuousEntity.With(seam: continuousEntity.Seam.WithLayer(cutAlgorithmLayer));
            }
            else
              updatedEntity = continuousEntity.With(seam: continuousEntity.Seam.WithLayer(cutAlgorithmLayer));
            Dictionary<DynamicEntity, DynamicEntity> dynamicReplacements = new Dictionary<DynamicEntity, DynamicEntity>();
            foreach (DynamicEntity dynamicEntity in continuousEntity.DynamicEntities)
            {
              if (dynamicEntity != null)
              {
                if (dynamicEntity is Notch notch)
                {
                  Quaneren.Core.Plotting.Tool notchTool;
                  if (toolMap.TryGetValue(notch.Layer, out notchTool))
                  {
                    // A notch stays where it is if its style allows the tool's process type;
                    // otherwise, or when its layer is unmapped, it moves to the Mark tool's layer.
                    if (Notch.CompatibilityMap[notch.Style].Contains(notchTool.ProcessType))
                      continue;
                    dynamicReplacements.Add(notch, notch.WithLayer(markLineLayer));
                    continue;
                  }
                  dynamicReplacements.Add(notch, notch.WithLayer(markLineLayer));
                  continue;
                }
                if (dynamicEntity is Quaneren.Core.Entities.Anchors.Anchor anchor)
                {
                  Quaneren.Core.Plotting.Tool anchorTool;
                  if (toolMap.TryGetValue(anchor.Layer, out anchorTool))
                  {
                    // Anchors failing their entity-type compatibility, or on unmapped layers, move
                    // to the Notch-type tool's layer.
                    if (!Quaneren.Core.Entities.Anchors.Anchor.CompatibilityMap[anchor.EntityType].Contains(anchorTool.ProcessType))
                      dynamicReplacements.Add(anchor, anchor.With(extendedNotchLayer));
                  }
                  else
                    dynamicReplacements.Add(anchor, anchor.With(extendedNotchLayer));
                }
              }
            }
            if (dynamicReplacements.Any())
            {
              List<DynamicEntity> list = continuousEntity.DynamicEntities.ToList<DynamicEntity>();
              foreach (KeyValuePair<DynamicEntity, DynamicEntity> keyValuePair in dynamicReplacements)
              {
                int index = list.IndexOf(keyValuePair.Key);
                if (index != -1)
                  list[index] = keyValuePair.Value;
              }
              // Built on updatedEntity, so a seam change made above is kept alongside the replaced
              // dynamic entities.
              updatedEntity = ((ContinuousEntity) updatedEntity).With(dynamicEntities: list.AsReadOnly());
            }
          }
          // Reference comparison detects change, because each With call returns a new entity.
          if (!ReferenceEquals(updatedEntity, originalEntity))
            dictionary.Add(originalEntity, updatedEntity);
        }
        foreach (KeyValuePair<Entity, Entity> keyValuePair in dictionary)
          pattern.Entities.ReplaceEntity(keyValuePair.Key, keyValuePair.Value);
      }
    }

    /// <summary>
    /// Patterns for which HasInvalidDerivedPerimeter is true get PerimeterType.Derived;
    /// ReplacePatterns is called even when no pattern matches.
    /// </summary>
    public static void FixPatternPerimeterTypes(PresentationProject project)
    {
      project.ReplacePatterns(project.Patterns.Where<Pattern>(pattern =>
      {
        EntityGroupResult invalidGroup;
        return pattern.HasInvalidDerivedPerimeter(out invalidGroup);
      }).ToDictionary<Pattern, Pattern, Pattern>(p => p, p => p.With(perimeterType: PerimeterType.Derived)));
    }

    /// <summary>
    /// Runs every load-time repair in a fixed order. Only the invalid-entity flag is reported back.
    /// </summary>
    public static FixProjectIssuesResult FixPossibleProjectIssues(
      PresentationProject project,
      ToolCollection toolCollection,
      double defaultNestLength)
    {
      FixProjectIssuesResult projectIssuesResult = new FixProjectIssuesResult();
      // PersistenceState is saved first and restored at the end, so callers see the state from
      // before the repairs.
      Quaneren.Core.Project.SavedState persistenceState = project.PersistenceState;
      // Tool references are cleaned and placeholders are added before any entity repair runs.
      project.CleanupToolReferences(toolCollection);
      project.AddToolReferencePlaceHolders(toolCollection);
      ProjectFileUtility.FixDuplicateCopyIds(project);
      projectIssuesResult.AnyInvalidEntitiesRemoved = ProjectFileUtility.RemoveOrRepairInvalidEntities(project);
      ProjectFileUtility.FixDuplicatePatternIds(project);
      ProjectFileUtility.FixDuplicateEntityIds(project);
      ProjectFileUtility.RemoveUninstalledFonts(project);
      ProjectFileUtility.ConvertTwoPointPolys(project);
      ProjectFileUtility.FixInvalidClosedSplines(project);
      ProjectFileUtility.CheckForInvalidFiducialEntities(project);
      ProjectFileUtility.CheckForLegacySecondaryLayers(project);
      ProjectFileUtility.BreakAtInvalidBezierHandles(project);
      // Recentering runs after the geometry repairs, so the bounds it centres reflect the repaired
      // entities.
      ProjectFileUtility.RecenterPatterns(project);
      ProjectFileUtility.CorrectMaterialEdgeSpacing(project);
      ProjectFileUtility.ValidateAndCorrectMaterials(project);
      // Nests are synchronised with materials only after the material ids have been made unique.
      project.SynchronizeNestsAndMaterials(defaultNestLength);
      ProjectFileUtility.FixPatternPerimeterTypes(project);
      project.PersistenceState = persistenceState;
      return projectIssuesResult;
    }
  }
}
