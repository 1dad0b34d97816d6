/*
 * Code-behind for the main window's ribbon, which only loads its XAML.
 */
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindowRibbon : Ribbon
    {
        public LibraryWindowRibbon()
        {
            InitializeComponent();
        }
    }
}
