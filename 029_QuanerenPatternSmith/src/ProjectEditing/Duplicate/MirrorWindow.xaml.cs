/*
 * Code-behind for the mirror window. Its constructor only loads the window's XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    /// <summary>
    /// Interaction logic for MirrorWindow.xaml
    /// </summary>
    public partial class MirrorWindow : UniformWindow
    {
        public MirrorWindow()
        {
            InitializeComponent();
        }
    }
}
