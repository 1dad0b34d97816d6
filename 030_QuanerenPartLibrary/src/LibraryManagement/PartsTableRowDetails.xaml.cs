/*
 * Code-behind for the PartsTableRowDetails user control; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PartLibrary.LibraryManagement
{
    /// <summary>
    /// Interaction logic for PartsTableRowDetails.xaml
    /// </summary>
    public partial class PartsTableRowDetails : UserControl
    {
        public PartsTableRowDetails()
        {
            InitializeComponent();
        }
    }
}
