/*
 * Code-behind for the text geometry view; the constructor only loads the XAML-defined controls
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Interaction logic for TextGeometryView.xaml
    /// </summary>
    public partial class TextGeometryView : UserControl
    {
        public TextGeometryView()
        {
            InitializeComponent();
        }
    }
}
