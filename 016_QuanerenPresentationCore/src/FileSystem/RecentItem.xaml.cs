using System.Windows.Controls;

namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    /// Interaction logic for RecentItemView.xaml
    /// </summary>
    public partial class RecentItemView : UserControl
    {
        public RecentItemView()
        {
            // InitializeComponent loads this view's markup; the constructor does nothing else.
            InitializeComponent();
        }
    }
}
