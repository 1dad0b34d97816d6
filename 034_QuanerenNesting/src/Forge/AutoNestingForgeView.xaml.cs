using System.Windows.Controls;

namespace Quaneren.Nesting.Forge
{
    /// <summary>
    /// Interaction logic for AutoNestingForgeView.xaml
    /// </summary>
    public partial class AutoNestingForgeView : UserControl
    {
        /// <summary>
        /// Holds no logic; the view only offers the empty panel declared in XAML.
        /// </summary>
        public AutoNestingForgeView()
        {
            // Must run first so the named panel field exists before any code uses it.
            InitializeComponent();
        }
    }
}
