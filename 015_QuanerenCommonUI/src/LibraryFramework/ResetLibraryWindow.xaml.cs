/*
 * Code-behind for the reset library window; it only loads its XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.LibraryFramework
{
    public partial class ResetLibraryWindow
    {
        public ResetLibraryWindow()
        {
            InitializeComponent();
        }
    }
}
