using System.Windows.Controls.Primitives;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Interaction logic for LibraryStatusBar.xaml
    /// </summary>
    public partial class LibraryStatusBar : StatusBar
    {
        /// <summary>
        /// The content is declared in XAML.
        /// </summary>
        public LibraryStatusBar()
        {
            InitializeComponent();
        }
    }
}
