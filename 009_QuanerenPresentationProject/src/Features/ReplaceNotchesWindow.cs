using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features
{
    public partial class ReplaceNotchesWindow : UniformWindow
    {
        /// <summary>
        /// Window for the replace-notches dialog; ReplaceNotchesDialog sets its DataContext.
        /// </summary>
        public ReplaceNotchesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK closes the dialog with a true result, so ReplaceNotchesDialog reads the new notches.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
