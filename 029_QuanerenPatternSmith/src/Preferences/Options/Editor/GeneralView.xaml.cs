using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    /// <summary>
    /// Interaction logic for GeneralView.xaml
    /// </summary>
    public partial class GeneralView : UserControl
    {
        /// <summary>
        /// Layout only; the data context supplies all state.
        /// </summary>
        public GeneralView()
        {
            InitializeComponent();
        }
    }
}
