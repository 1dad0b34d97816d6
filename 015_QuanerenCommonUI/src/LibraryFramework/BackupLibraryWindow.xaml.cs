/*
 * Code-behind for the backup progress window; it only loads its XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.LibraryFramework
{
    public partial class BackupLibraryWindow
    {
        public BackupLibraryWindow()
        {
            InitializeComponent();
        }
    }
}
