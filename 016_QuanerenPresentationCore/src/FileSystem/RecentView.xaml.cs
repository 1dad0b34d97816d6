using System.Windows.Controls;

namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    /// Interaction logic for RecentView.xaml
    /// </summary>
    public partial class RecentView : UserControl
    {
        public RecentView()
        {
            // InitializeComponent loads this view's markup; the constructor does nothing else.
            InitializeComponent();
        }
    }
}
