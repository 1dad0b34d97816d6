/*
 * First page shown when no existing library is found. One command moves to ProcessingPage, which
 * copies the incoming file in as the default library. The other closes the installer without
 * copying anything.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Installer.Properties;

namespace Quaneren.MaterialLibrary.Installer.Pages
{
    public class AddLibraryPage : Page
    {
        #region Fields

        private RelayCommand _addZendenorCommand;
        private RelayCommand _addDefaultCommand;

        #endregion


        public AddLibraryPage(IPageManager pageManager)
            : base(pageManager)
        {
        }

        public override string Title => Resources.ImportLibraryPrompt;

        private void AddZendenor()
        {
            PageManager.GoToPage<ProcessingPage>();
        }

        public RelayCommand AddZendenorCommand => _addZendenorCommand ?? (_addZendenorCommand = new RelayCommand(AddZendenor));

        private void AddDefault()
        {
            PageManager.RequestClosing();
        }

        public RelayCommand AddDefaultCommand => _addDefaultCommand ?? (_addDefaultCommand = new RelayCommand(AddDefault));
    }
}
