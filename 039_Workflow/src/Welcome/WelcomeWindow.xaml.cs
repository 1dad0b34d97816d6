namespace Workflow.Welcome {
    using System;
    using System.Windows;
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

            DataContextChanged += WelcomeWindow_DataContextChanged;
        }

        /// <summary>
        /// The view model asks for the window to close once its configuration is applied.
        /// </summary>
        private void WelcomeWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (e.OldValue is WelcomeDialog oldDialog) {
                oldDialog.CloseWindowRequested -= Dialog_CloseWindowRequested;
            }

            if (e.NewValue is WelcomeDialog newDialog) {
                newDialog.CloseWindowRequested += Dialog_CloseWindowRequested;
            }
        }

        private void Dialog_CloseWindowRequested(object sender, EventArgs e) {
            DialogResult = true;
        }
    }
}
