/*
 * Code-behind for the cleanup dialog; it only loads the XAML content.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features
{
    public partial class CleanupPatternsWindow : UniformWindow
    {
        public CleanupPatternsWindow()
        {
            InitializeComponent();
        }
    }
}
