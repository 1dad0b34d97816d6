using System.Windows.Controls;

namespace Quaneren.Nesting
{
    /// <summary>
    /// Interaction logic for AutoNestingNestFabView.xaml
    /// </summary>
    public partial class AutoNestingNestFabView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; its panel starts empty.
        /// </summary>
        public AutoNestingNestFabView()
        {
            InitializeComponent();
        }
    }
}
