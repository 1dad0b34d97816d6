/*
 * Code-behind for a UniformWindow whose constructor only calls InitializeComponent to load its
 * XAML-defined content.
 */
using System.Windows.Markup;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features
{
    /// <summary>
    /// Interaction logic for CreateBoxPatternWindow.xaml
    /// </summary>
    public partial class CreateBoxPatternWindow : UniformWindow
    {
        public CreateBoxPatternWindow()
        {
            InitializeComponent();
        }
    }
}
