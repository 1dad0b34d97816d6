/*
 * Code-behind for a user control; its constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements
{
    public partial class ElementPropertiesHeaderView : UserControl
    {
        public ElementPropertiesHeaderView()
        {
            InitializeComponent();
        }
    }
}
