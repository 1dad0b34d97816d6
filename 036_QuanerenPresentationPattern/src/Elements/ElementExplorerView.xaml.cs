/*
 * Code-behind for the element explorer view; its constructor only loads the layout declared in the
 * matching XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>
    /// Interaction logic for ElementExplorerView.xaml
    /// </summary>
    public partial class ElementExplorerView : UserControl
    {
        public ElementExplorerView()
        {
            InitializeComponent();
        }
    }
}
