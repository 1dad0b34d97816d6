using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    /// <summary>
    /// Interaction logic for SnappingView.xaml
    /// </summary>
    public partial class SnappingView : UserControl
    {
        /// <summary>
        /// Layout only; the data context supplies all state.
        /// </summary>
        public SnappingView()
        {
            InitializeComponent();
        }
    }
}
