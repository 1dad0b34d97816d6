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
    }
}
