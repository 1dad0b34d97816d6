/*
 * Lets the user pick how the incoming materials merge into the existing library. Next continues to
 * ProcessingPage and Back returns to the choice page.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Installer.Properties;

namespace Quaneren.MaterialLibrary.Installer.Pages
{
    public class ImportOptionsPage : Page
    {
        #region Fields

        private RelayCommand _backCommand;
        private RelayCommand _nextCommand;

        #endregion

        public ImportOptionsPage(IPageManager pageManager)
            : base(pageManager)
        {
        }

        /// <summary>
        /// ProcessingPage reads this from the shared page instance on its background task when an
        /// import starts.
        /// </summary>
        public MaterialLibraryImportOptions Options { get; set; } = MaterialLibraryImportOptions.OverrideInCurrentGroup;

        public override string Title => Resources.ImportOptionsPageDescription;

        public override bool CanBack => true;

        public override bool CanNext => true;

        private void Back()
        {
            PageManager.GoToPage<ImportLibraryPage>();
        }

        public override RelayCommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(Back));

        private void Next()
        {
            PageManager.GoToPage<ProcessingPage>();
        }

        public override RelayCommand NextCommand => _nextCommand ?? (_nextCommand = new RelayCommand(Next));
    }
}
