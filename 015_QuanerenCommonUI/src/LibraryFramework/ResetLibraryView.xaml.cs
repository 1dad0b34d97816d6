/*
 * Code-behind for the reset library view; only loads its XAML.
 */
namespace Quaneren.Common.UI.LibraryFramework
{
    public partial class ResetLibraryView
    {
        public ResetLibraryView()
        {
            InitializeComponent();
        }
    }
}
