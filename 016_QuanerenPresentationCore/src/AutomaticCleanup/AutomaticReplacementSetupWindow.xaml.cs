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

        /// <summary>
        /// OK closes the dialog with a true result; the button's command has taken the results.
        /// </summary>
        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
