/*
 * Carries out the installation once it becomes the active page. Activate queues a dispatcher call
 * that receives the page navigated from. From AddLibraryPage the incoming file is copied in as the
 * default library; from either import page, the choice stored on ImportLibraryPage selects import,
 * replace or skip. Import runs on a background task and posts its close or return step back to the
 * dispatcher, while the copies run synchronously. Success closes the installer; failure shows the
 * error and returns to an earlier page.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Installer.Properties;
using Quaneren.MaterialLibrary.Server;
using Quaneren.MaterialLibrary.Server.Importing;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Installer.Pages
{
    public class ProcessingPage : Page
    {
        #region Fields

        private readonly string _fileName;
        private Visibility _progressVisibility = Visibility.Hidden;

        #endregion

        public ProcessingPage(IPageManager pageManager, string fileName) : base(pageManager)
        {
            _fileName = fileName;
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set { Set(() => ProgressVisibility, ref _progressVisibility, value); }
        }

        private void AddLibrary()
        {
            // Always writes to the fixed default library folder and overwrites any file already
            // there.
            string destinationFile = Path.Combine(AppSettings.DefaultLibraryFolder, "Material.library");

            try
            {
                File.Copy(_fileName, destinationFile, true);
                PageManager.RequestClosing();
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
                // On failure the user is sent back to choose again.
                PageManager.GoToPage<AddLibraryPage>();
            }
        }

        private void BeginImportProcessTask(object data)
        {
            // The state object is the ImportOptionsPage instance passed to StartNew.
            ImportOptionsPage page = (ImportOptionsPage) data;

            try
            {
                AppSettings appSettings = AppSettings.Load(AppSettings.DefaultFileLocation);
                // Falls back to the default library path when no settings are returned or they
                // name no location.
                string libraryFile = appSettings?.LibraryLocation ?? Path.Combine(AppSettings.DefaultLibraryFolder, "Material.library");

                // The incoming file is opened read-only with no sharing, and its stream is copied
                // to memory before it is passed to the importer.
                using (FileUtilities.OpenStreamResult streamResult = FileUtilities.CallabexOpenStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                {
                    // The existing library is loaded, the archive is merged into it with the
                    // chosen options, and the result is saved before cleanup.
                    MaterialLibraryArchiveManager manager = new MaterialLibraryArchiveManager();
                    manager.Load(libraryFile);
                    ArchiveImporter.Import(new ArchiveImporterParameters(streamResult.Stream.ToMemoryStream(), page.Options, manager, null));
                    manager.Save();
                    manager.Cleanup();
                }

                // This code runs off the UI thread, so closing is posted to the dispatcher; the
                // return skips the failure path below.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PageManager.RequestClosing();
                }), Array.Empty<object>());

                return;
            }
            catch(Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
            }

            // Reached only after a failure: hides the progress indicator and goes back to the
            // choice page.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressVisibility = Visibility.Hidden;
                PageManager.GoToPage<ImportLibraryPage>();
            }), Array.Empty<object>());
        }

        private void BeginImportProcess()
        {
            Title = Resources.ImportingCanvasLibrary;
            ProgressVisibility = Visibility.Visible;

            // The options page is fetched on the UI thread and handed to the task as its state.
            ImportOptionsPage page = (ImportOptionsPage)PageManager.Pages[typeof(ImportOptionsPage)];
            System.Threading.Tasks.Task.Factory.StartNew(BeginImportProcessTask, page);
        }

        private void BeginReplaceProcess()
        {
            Title = Resources.ReplacingLibrary;

            AppSettings appSettings = AppSettings.Load(AppSettings.DefaultFileLocation);
            string libraryFile = appSettings?.LibraryLocation ?? Path.Combine(AppSettings.DefaultLibraryFolder, "Material.library");

            try
            {
                // Replace overwrites the current library file with the incoming file.
                File.Copy(_fileName, libraryFile, true);
                PageManager.RequestClosing();
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
                PageManager.GoToPage<ImportLibraryPage>();
            }
        }

        private void ImportLibrary()
        {
            ImportLibraryPage page = (ImportLibraryPage)PageManager.Pages[typeof(ImportLibraryPage)];

            switch (page.SelectedOption)
            {
                case ImportOption.Import:
                    BeginImportProcess();
                    return;
                case ImportOption.Replace:
                    BeginReplaceProcess();
                    return;
                case ImportOption.Skip:
                    PageManager.RequestClosing();
                    return;
                default:
                    // Reached only for a value outside the three defined options.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ProcessFromPage(Type page)
        {
            // If the page left was ProcessingPage itself, for example when it is entered again
            // through GoToLastPage, neither branch runs and nothing happens.
            Page previousPage = PageManager.Pages[page];
            
            if (previousPage is AddLibraryPage)
                AddLibrary();
            else if (previousPage is ImportOptionsPage || previousPage is ImportLibraryPage)
                ImportLibrary();
        }

        public override void Activate()
        {
            // LastPage is read now, while it still names the page being left, and the work is
            // deferred until the navigation that activated this page has finished.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action<Type>(ProcessFromPage), PageManager.LastPage);
        }
    }
}
