/*
 * Code-behind for the resource key conversion view; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
    public partial class ResourceKeyConversionView : UserControl
    {
        public ResourceKeyConversionView()
        {
            InitializeComponent();
        }
    }
}
