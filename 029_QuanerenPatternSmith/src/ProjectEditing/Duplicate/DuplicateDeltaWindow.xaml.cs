/*
 * Code-behind for the offset-copy window. Its constructor does nothing beyond loading the XAML
 * markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
    /// <summary>
    /// Interaction logic for DuplicateDeltaWindow.xaml
    /// </summary>
    public partial class DuplicateDeltaWindow : UniformWindow
    {
        public DuplicateDeltaWindow()
        {
            InitializeComponent();
        }
    }
}
