/*
 * Serves as the installer window's view model and as the page manager for its wizard. It creates
 * one instance of each page up front, keyed by type, and passes itself so pages can navigate; only
 * the processing page also gets the incoming file path. Navigation deactivates the shown page,
 * swaps ActivePage with change notification and activates the new one, while tracking the first,
 * current and previous page types. Closing is signalled through CloseRequested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.MaterialLibrary.Installer.Pages;
using Quaneren.MaterialLibrary.Server;
using Quaneren.Presentation.Core;
using ProcessingPage = Quaneren.MaterialLibrary.Installer.Pages.ProcessingPage;

namespace Quaneren.MaterialLibrary.Installer
{
    public class MainWindowContext : ObservableObject, IPageManager
    {
        #region Fields

        private readonly ReadOnlyDictionary<Type, Page> _pages;
        private Type _startPage;
        private Type _lastPage;
        private Type _previousPage;
        private Page _activePage;
        private RelayCommand _cancelCommand;

        #endregion

        public MainWindowContext(string fileName)
        {
            // Pages are built once and reused, so state kept on a page, such as the chosen import
            // option, survives moving back and forth.
            _pages = new ReadOnlyDictionary<Type, Page>(
                new Dictionary<Type, Page>
                { 
                    { typeof(AddLibraryPage), new AddLibraryPage(this) },
                    { typeof(ImportLibraryPage), new ImportLibraryPage(this) },
                    { typeof(ImportOptionsPage), new ImportOptionsPage(this) },
                    { typeof(ProcessingPage), new ProcessingPage(this, fileName) },
                });

            try
            {
                // The first page depends on saved settings: ImportLibraryPage when settings exist
                // and name an existing library file, otherwise AddLibraryPage.
                FileInfo operation = new FileInfo(AppSettings.DefaultFileLocation);
                if (operation.Exists)
                {
                    AppSettings appSettings = AppSettings.Load(operation.FullName);
                    if (System.IO.File.Exists(appSettings.LibraryLocation))
                        GoToPage<ImportLibraryPage>();
                    else
                        GoToPage<AddLibraryPage>();
                }
                else
                {
                    GoToPage<AddLibraryPage>();
                }
            }
            catch (Exception e)
            {
                // If loading settings fails, the error is shown and no page is activated, so
                // ActivePage stays null.
                UniformMessageBox.ShowError(e.Message);
            }
        }

        public event EventHandler CloseRequested;
        public void RequestClosing()
        {
            EventHandler handler = CloseRequested;
            // With no subscriber nothing happens, and Cleanup does not run either.
            if (handler == null)
                return;

            handler(this, EventArgs.Empty);
            Cleanup();
        }

        public override void Cleanup()
        {
            _activePage?.Deactivate();

            base.Cleanup();
        }

        public void GoToPage(Type type)
        {
            // Only the first navigation sets the start page.
            if (_startPage == null)
                _startPage = type;

            // _lastPage holds the type of the page shown right now, so that page is the one
            // deactivated.
            if(_lastPage != null)
                 _pages[_lastPage].Deactivate();
            
            ActivePage = _pages[type];
            // Activate runs before _lastPage is updated, so during Activate LastPage still names
            // the page being left; ProcessingPage depends on this order.
            ActivePage.Activate();
            
            _previousPage = _lastPage;
            _lastPage = type;
        }

        public void GoToPage<T>()
        {
            GoToPage(typeof(T));
        }

        public void GoToLastPage()
        {
            // Returns to the page before the current one, for example to AddLibraryPage after
            // going Add then Processing; when there is none, the current page is entered again.
            GoToPage(_previousPage ?? _lastPage);
        }

        public ReadOnlyDictionary<Type, Page> Pages => _pages;

        public Type CurrentPageType => _activePage.GetType();

        public Type StartPage => _startPage;

        public Type LastPage => _lastPage;

        public Page ActivePage
        {
            get { return _activePage; } 
            set { Set(() => ActivePage, ref _activePage, value); }
        }

        private void Cancel()
        {
            RequestClosing();
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));
    }
}
