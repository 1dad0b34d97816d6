using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features
{
    public partial class ModifyRegisterMarkersWindow : UniformWindow
    {
        /// <summary>
        /// Window for the register-marker dialog; its DataContext is set by
        /// ModifyRegisterMarkersDialog.ShowDialog.
        /// </summary>
        public ModifyRegisterMarkersWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK closes the dialog with a true result, which ShowDialog passes on as the choice to
        /// apply the new size.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
