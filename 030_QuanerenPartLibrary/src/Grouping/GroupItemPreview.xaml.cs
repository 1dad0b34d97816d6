using System.Windows.Controls;

namespace Quaneren.PartLibrary.Grouping
{
    /// <summary>
    /// Interaction logic for GroupItemPreview.xaml
    /// </summary>
    public partial class GroupItemPreview : UserControl
    {
        /// <summary>
        /// Markup holds only an empty border.
        /// </summary>
        public GroupItemPreview()
        {
            InitializeComponent();
        }
    }
}
