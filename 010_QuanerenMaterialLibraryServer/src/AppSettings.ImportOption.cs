/*
 * Notifying property for the selected library import option, initialized from its static default.
 */
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private MaterialLibraryImportOptions _selectedImportOption = SelectedImportOptionDefault;

        public MaterialLibraryImportOptions SelectedImportOption
        {
            get => _selectedImportOption;
            set => Set(() => SelectedImportOption, ref _selectedImportOption, value);
        }
    }
}
