/*
 * Code-behind for the text properties view; the constructor only loads the XAML-defined controls
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Interaction logic for TextPropertiesView.xaml
    /// </summary>
    public partial class TextPropertiesView : UserControl
    {
        public TextPropertiesView()
        {
            InitializeComponent();
        }
    }
}
