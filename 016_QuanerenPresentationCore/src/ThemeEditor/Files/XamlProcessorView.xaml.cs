/*
 * The constructor only runs InitializeComponent, building this control from its XAML definition.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public partial class XamlProcessorView : UserControl
    {
        public XamlProcessorView()
        {
            this.InitializeComponent();
        }
    }
}
