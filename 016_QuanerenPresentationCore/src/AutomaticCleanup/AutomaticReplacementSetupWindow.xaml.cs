using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
    /// <summary>
    /// Interaction logic for AutomaticReplacementSetupWindow.xaml
    /// </summary>
    public partial class AutomaticReplacementSetupWindow : UniformWindow
    {
        /// <summary>
        /// Loads the XAML layout and bindings for the setup window.
        /// </summary>
        public AutomaticReplacementSetupWindow()
        {
            InitializeComponent();
        }
    }
}
