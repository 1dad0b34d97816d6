using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    /// <summary>
    /// Interaction logic for GridView.xaml
    /// </summary>
    public partial class GridView : UserControl
    {
        /// <summary>
        /// Layout only; the data context supplies all state.
        /// </summary>
        public GridView()
        {
            InitializeComponent();
        }
    }
}
