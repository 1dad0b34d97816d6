namespace Workflow.Welcome {
    using Quaneren.Presentation.Core.Controls;

    /// <summary>
    /// Interaction logic for WelcomeWindow.xaml
    /// </summary>
    public partial class WelcomeWindow : UniformWindow {
        /// <summary>
        /// Dialog window whose DataContext is a WelcomeDialog view model, set by
        /// WelcomeDialog.ShowDialog.
        /// </summary>
        public WelcomeWindow() {
            InitializeComponent();
        }
    }
}
