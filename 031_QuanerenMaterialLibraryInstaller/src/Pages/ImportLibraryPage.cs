/*
 * Page shown when a library already exists. Each command records the user's choice in
 * SelectedOption and moves on: Import goes through ImportOptionsPage, while Replace and Skip go
 * straight to ProcessingPage. ProcessingPage reads SelectedOption from this same shared instance
 * to decide what to do.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Installer.Properties;

namespace Quaneren.MaterialLibrary.Installer.Pages
{
    public class ImportLibraryPage : Page
    {
        #region Fields

        private RelayCommand _importCommand;
        private RelayCommand _replaceCommand;
        private RelayCommand _skipCommand;

        #endregion

        public ImportLibraryPage(IPageManager pageManager)
            : base(pageManager)
        {
        }

        public override string Title => Resources.ImportLibraryPrompt;

        /// <summary>
        /// Holds Import, the first enum value, until a command sets it.
        /// </summary>
        public ImportOption SelectedOption { get; private set; }

        private void Import()
        {
            SelectedOption = ImportOption.Import;
            PageManager.GoToPage<ImportOptionsPage>();
        }

        public RelayCommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(Import));

        private void Replace()
        {
            SelectedOption = ImportOption.Replace;
            PageManager.GoToPage<ProcessingPage>();
        }

        public RelayCommand ReplaceCommand => _replaceCommand ?? (_replaceCommand = new RelayCommand(Replace));

        private void Skip()
        {
            SelectedOption = ImportOption.Skip;
            PageManager.GoToPage<ProcessingPage>();
        }

        public RelayCommand SkipCommand => _skipCommand ?? (_skipCommand = new RelayCommand(Skip));
    }
}
