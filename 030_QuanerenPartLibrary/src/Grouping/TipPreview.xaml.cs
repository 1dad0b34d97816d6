using System.Windows.Controls;

namespace Quaneren.PartLibrary.Grouping
{
    /// <summary>
    /// Interaction logic for TipPreview.xaml
    /// </summary>
    public partial class TipPreview : UserControl
    {
        /// <summary>
        /// Markup shows an empty-group text or counts, parts and a parts ellipsis, switched by
        /// visual states.
        /// </summary>
        public TipPreview()
        {
            InitializeComponent();
        }
    }
}
