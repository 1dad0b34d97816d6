/*
 * Builds the application's diagnostic zip archive by overriding the base diagnostics class, and
 * AddDiagnosticData is the entry point. It copies settings, data and log folders into archive
 * folders named by the constants. Only when project collection is enabled does it add the open
 * projects, gathered on the UI thread, and the projects named in internal exception logs. It then
 * adds the connected plotter's name and, depending on what is installed, vision-system details and
 * one of two mobile-server data folders. The project and plotter helpers swallow their own
 * exceptions, so a failing source leaves the rest of the archive in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using Quaneren.Common.UI.About.Diagnostics;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Documents;
using Quaneren.PatternSmith.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Common.UI.CadShotMobile;
using Quaneren.Vision;
using Unity;
using Exception = System.Exception;

namespace Quaneren.PatternSmith.Help
{
   public sealed class PatternSmithDiagnostics : Diagnostics
   {
      /// <summary>
      /// These are the top-level archive folder names for machine-wide data, public documents,
      /// currently open projects and projects found through exception logs.
      /// </summary>
      private const string ProgramDataFolderName = "ProgramData";
      private const string PublicDocumentsFolderName = "PublicDocuments";
      private const string CurrentProjectsFolderName = "CurrentProjects";
      private const string ExceptionsProjectsFolderName = "Projects";

      /// <summary>
      /// The product name comes from the application container and the two collection switches from
      /// saved settings. The project switch decides whether AddDiagnosticData adds any project
      /// files at all.
      /// </summary>
      protected override string ProductName => ApplicationContainer.ApplicationNameNoVersion;

      protected override bool CollectNetworkSettings => AppSettings.Default.DataCollectionSettings.EnableNetworkDataCollection;

      protected override bool CollectProjectFiles => AppSettings.Default.DataCollectionSettings.EnableProjectDataCollection;

      /// <summary>
      /// Reads the logs in the internal log folder and adds the project file named on the line
      /// following the project file marker, if that file exists.
      /// </summary>
      private static void GetExceptionProjectFiles(ZipArchive zip)
      {
         try
         {
            // Only .txt files directly inside the internal log folder are scanned; subfolders are
            // ignored.
            foreach (FileInfo fileInfo in new DirectoryInfo(ApplicationContainer.InternalLogsPath).EnumerateFiles("*.txt", SearchOption.TopDirectoryOnly))
            {
               // Each log is opened with no sharing through the retrying open helper. An exception
               // here or further down jumps to the outer catch, which stops the scan of all
               // remaining logs.
               using ( var result = fileInfo.FullName.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
               {
                  using (StreamReader innerReader = new StreamReader(result.Stream))
                  {
                     if (!innerReader.EndOfStream)
                     {
                        string line;
                        // Reading stops at the exact marker line, leading space included, or once
                        // the last line has been consumed. In the second case the next ReadLine
                        // returns null and nothing is added.
                        for (line = innerReader.ReadLine(); line != null; line = innerReader.ReadLine())
                        {
                           if (line.Equals(" Project File:") || innerReader.EndOfStream)
                              break;
                        }
                        // The line right after the marker is taken as a full path. It is archived
                        // by file name only, so C:\Work\Coat.project becomes
                        // Projects\Coat.project.
                        string lastLine = innerReader.ReadLine();
                        if (lastLine != null && File.Exists(lastLine))
                        {
                           AddFileToArchive(zip, lastLine, Path.Combine(ExceptionsProjectsFolderName, Path.GetFileName(lastLine)));
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            // Do nothing.
         }
      }

      /// <summary>
      /// Writes the current plotter's name as one line in its own entry. Nothing is written when
      /// there is no plotter or the name is empty, and any exception is ignored.
      /// </summary>
      private static void AddPlotterNameToArchive(ZipArchive archive)
      {
         try
         {
            // The name is null when no plotter is set, and the method then returns before any
            // entry is created.
            string plotterName = ApplicationContainer.Default.Resolve<PlotterManager>().Plotter?.ConnectionInfo.GetOriginalName();
            if(string.IsNullOrEmpty(plotterName)) return;

            ZipArchiveEntry archiveEntry = archive.CreateEntry("current-plotter-name.txt");
            using (StreamWriter writer = new StreamWriter(archiveEntry.Open()))
            {
               writer.WriteLine(plotterName);
            }
         }
         catch
         {
            // ignored
         }
      }

      /// <summary>
      /// Writes a summary block for each open project document to infoEntry and stores each
      /// project's file under the current-projects folder, then records the active document's file
      /// name. It reads the main window's data context, which WPF allows only on the UI thread, so
      /// AddDiagnosticData calls it through the dispatcher.
      /// </summary>
      private static void GetOpenProjects(ZipArchive archive, ZipArchiveEntry infoEntry, bool isClosing)
      {
         //Open the entry for the info file
         try
         {
            // A data context that is not a document host throws here, and the outer catch then
            // leaves the caller's info entry created but empty.
            IDocumentHost documentHost = (IDocumentHost) ApplicationContainer.MainWindow.DataContext;
            using (StreamWriter infoWriter = new StreamWriter(infoEntry.Open()))
            {
               // Go over each project
               foreach (var project in documentHost.DocumentManager.Documents.Select(document => document as ProjectDocument).Where(document => document != null))
               {
                  // The cast-and-filter skips non-project documents. Each block is five lines
                  // followed by a blank separator line.
                  infoWriter.WriteLine("Title: {0}", project.Title);
                  infoWriter.WriteLine("FileName: {0}", project.FileName);
                  infoWriter.WriteLine("Is readonly: {0}", project.IsReadOnly);
                  infoWriter.WriteLine("Is persisted: {0}", project.Project.PersistenceState == Quaneren.Core.Project.SavedState.Persisted);
                  infoWriter.WriteLine("Pattern count: {0}", project.Project.Patterns.Count);
                  infoWriter.WriteLine();

                  // GetUniqueProjectName makes this name differ from every entry name already in
                  // the archive.
                  string projectFileName = FileUtilities.AppendExtension(GetUniqueProjectName(archive, project.FileNameOnly), ".project");
                  ZipArchiveEntry archiveEntry = archive.CreateEntry(Path.Combine(CurrentProjectsFolderName, projectFileName));
                  // This per-project catch means one failing project leaves its entry, possibly
                  // empty, and the loop moves on to the next project.
                  try
                  {
                     using (Stream stream = archiveEntry.Open())
                     {
                        // A project already on disk is copied to a temporary file, and SaveProject
                        // is given the copy's path. The copy is then streamed into the entry and
                        // deleted, and the original file path is only read from.
                        if (File.Exists(project.FileName))
                        {
                           string filePath = GetTemporaryFilePath(projectFileName);
                           // Overwrite is allowed because a temporary file with the same name may
                           // already exist.
                           File.Copy(project.FileName, filePath, true);
                           ProjectFileSupport.SaveProject(filePath, project);
                           using (var result = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                           {
                              result.Stream.CopyTo(stream);
                           }

                           FileUtilities.DeleteFile(filePath);
                        }
                        else
                        {
                           // Projects with no file on disk are serialized straight into the entry
                           // instead.
                           Operations.Write(project.Project, stream);
                        }
                     }
                  }
                  catch
                  {
                     // do nothing
                  }
               }
            }

            // The active document can be of any type; its file name gets its own entry only when
            // it is not empty.
            string activeProjectName = documentHost.DocumentManager.ActiveDocument?.FileName;
            if(!string.IsNullOrEmpty(activeProjectName))
            {
               var activeProjectInfoEntry = archive.CreateEntry("active-project.txt");
               using (StreamWriter activeProjectInfoWriter = new StreamWriter(activeProjectInfoEntry.Open()))
               {
                  activeProjectInfoWriter.WriteLine(activeProjectName);
               }
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Returns a name with the given extension, or .project when there is none, that matches no
      /// existing entry's Name, which is the part after the last folder separator. Entries in other
      /// archive folders therefore count too. Example: with Coat.project and Coat-1.project already
      /// present, Coat.project yields Coat-2.project.
      /// </summary>
      private static string GetUniqueProjectName(ZipArchive archive, string fileName)
      {
         string extension = Path.GetExtension(fileName);
         if (string.IsNullOrEmpty(extension)) extension = ".project";

         // Special file names might have some symbols we need to remove.
         string nameOnly = RemoveIllegalCharacters(Path.GetFileNameWithoutExtension(fileName));

         // First test the name without a number.
         string tempFileName = nameOnly + extension;
         if (archive.Entries.FirstOrDefault(e => e.Name == tempFileName) == null)
         {
            return tempFileName;
         }

         // The file already exists add a number and test it until we find a unique name.
         int number = 0;
         // The suffix starts at 1 and rises by one until no entry has that name.
         do
         {
            number++;
            tempFileName = nameOnly + "-" + number + extension;
         } while (archive.Entries.FirstOrDefault(e => e.Name == tempFileName) != null);
         return tempFileName;
      }

      /// <summary>
      /// Temporary copies go in the common application data folder under the same name as their
      /// archive entry.
      /// </summary>
      private static string GetTemporaryFilePath(string fileName)
      {
         return Path.Combine(Constants.QuanerenCommonApplicationDataPath, fileName);
      }

      /// <summary>
      /// Strips each character the platform forbids in file names, so a?b becomes ab.
      /// </summary>
      private static string RemoveIllegalCharacters(string path)
      {
         return Path.GetInvalidFileNameChars().Aggregate(path, (current, c) => current.Replace(c.ToString(), ""));
      }

      /// <summary>
      /// Override for PatternSmith with a specific file collection.
      /// </summary>
#pragma warning disable RCS1163 // Unused parameter.
      protected override void AddDiagnosticData(ZipArchive zip, bool isClosing)
#pragma warning restore RCS1163 // Unused parameter.
      {
         string applicationDataPath = Constants.QuanerenCommonApplicationDataPath;
         // In verbose logging mode each step is first announced in an information message box.
         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding AutoReplace.xml.");

         AddFileToArchive(zip,
             AutomaticReplacementConfigurationsSettings.FilePath,
             Path.Combine(ProgramDataFolderName, "AutoReplace.xml"));

         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding Plotting folder.");

         // These are recursive copies. The public-documents call below passes *.xml in the slot
         // that is null here, and the logs call leaves out both trailing arguments.
         AddDirectoryToArchive(zip,
             Path.Combine(applicationDataPath, "Plotting"),
             Path.Combine(ProgramDataFolderName, "Plotting"), null, SearchOption.AllDirectories);

         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding PatternSmith folder.");

         // The application's own data folder is archived with an extra list naming Uploads.
         AddDirectoryToArchive(zip,
             ApplicationContainer.ApplicationDataPath,
             Path.Combine(ProgramDataFolderName, "PatternSmith11"), null, SearchOption.AllDirectories, new List<string> { "Uploads" });

         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding Vision folder.");

         AddDirectoryToArchive(zip,
             VisionSystemConstants.PlugInDataPath,
             Path.Combine(ProgramDataFolderName, VisionSystemConstants.DataFolderName),
             null, SearchOption.AllDirectories);

         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding Common Documents files.");

         AddDirectoryToArchive(zip,
            Constants.QuanerenCommonDocumentsPath,
            PublicDocumentsFolderName, "*.xml");

         if(Logger.VerboseMode)  UniformMessageBox.ShowInformation("Adding Common Documents Logs folder.");

         AddDirectoryToArchive(zip,
             Constants.QuanerenCommonLogPath,
             Path.Combine(PublicDocumentsFolderName, "Logs"));

         if (Logger.VerboseMode) UniformMessageBox.ShowInformation("Adding open projects.");

         // This alias is what the dispatcher lambda captures.
         var archive = zip;
         if(CollectProjectFiles)
         {
            // Invoke runs GetOpenProjects synchronously on the UI thread, so its entries exist
            // before the steps below run.
            Application.Current.Dispatcher.Invoke((Action) (() => { GetOpenProjects(archive, archive.CreateEntry("current-projects.txt"), isClosing); }));

            if (Logger.VerboseMode) UniformMessageBox.ShowInformation("Adding plotter name.");

            // Projects named in exception logs are added only when project collection is enabled.
            GetExceptionProjectFiles(zip);
         }

         // The plotter name is added whatever the project setting is.
         AddPlotterNameToArchive(archive);

         if(Logger.VerboseMode) UniformMessageBox.ShowInformation("Adding exception projects.");

         // Vision-system details are gathered only when a device is discovered, and the vision
         // utility writes them directly into the archive.
         if (CallabexDiscoveryUtilities.HasVisionSystemDevice())
         {
            if (Logger.VerboseMode) UniformMessageBox.ShowInformation("Adding vision system.");

            VisionSystemUtility.GatherVisionSystemInformation(zip, ApplicationContainer.ApplicationDataPath);
         }
         if (CadShotMobileServerUtility.IsCadShotMobileInstalled())
         {
            if (Logger.VerboseMode) UniformMessageBox.ShowInformation("Adding CadShot Mobile folder.");

            // Legacy and current mobile-server installs keep their data in different places and
            // land in differently named archive folders.
            if (CadShotMobileServerUtility.IsLegacyVersion())
            {
               AddDirectoryToArchive(zip,
                  CadShotMobileConstants.CadShotMobileV1DataPath,
                  Path.Combine(ProgramDataFolderName, "CadShotMobile"),null, SearchOption.AllDirectories);
            }
            else
            {
               AddDirectoryToArchive(zip,
                  CadShotMobileConstants.CadShotMobileV2ServerDataPath,
                  Path.Combine(ProgramDataFolderName, "CadShotServer"), null, SearchOption.AllDirectories);
            }

         }
      }
   }
}
