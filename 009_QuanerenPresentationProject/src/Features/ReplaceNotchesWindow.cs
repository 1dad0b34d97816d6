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
    }
}
