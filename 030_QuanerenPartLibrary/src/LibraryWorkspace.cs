using System.Windows.Controls;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Interaction logic for LibraryWorkspace.xaml
    /// </summary>
    public partial class LibraryWorkspace : UserControl
    {
        /// <summary>
        /// The layout is declared in XAML.
        /// </summary>
        public LibraryWorkspace()
        {
            InitializeComponent();
        }
    }
}
