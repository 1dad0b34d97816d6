using System.Windows.Controls;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Interaction logic for LibraryPreferencesView.xaml
    /// </summary>
    public partial class LibraryPreferencesView : UserControl
    {
        /// <summary>
        /// The view is defined entirely in XAML.
        /// </summary>
        public LibraryPreferencesView()
        {
            InitializeComponent();
        }
    }
}
