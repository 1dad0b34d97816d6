/*
 * Code-behind for the invalid slices window, which only loads its XAML and adds nothing to
 * UniformWindow.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Slicer.Views
{
    /// <summary>
    /// Interaction logic for InvalidSlicesWindow.xaml
    /// </summary>
    public partial class InvalidSlicesWindow : UniformWindow
    {
        public InvalidSlicesWindow()
        {
            InitializeComponent();
        }
    }
}
