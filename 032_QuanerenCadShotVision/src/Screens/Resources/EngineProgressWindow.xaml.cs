/*
 * Code-behind for a UniformWindow whose constructor only loads its XAML-defined content.
 */
using Quaneren.Presentation.Core.Controls;
using System.Windows;

namespace Quaneren.CadShotVision.Screens.Resources
{
    public partial class EngineProgressWindow : UniformWindow
    {
        public EngineProgressWindow()
        {
            InitializeComponent();
        }
    }
}
