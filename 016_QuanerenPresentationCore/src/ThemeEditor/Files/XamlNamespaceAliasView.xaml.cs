/*
 * Code-behind that only calls InitializeComponent to load this view's XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public partial class XamlNamespaceAliasView : UserControl
    {
        public XamlNamespaceAliasView()
        {
            this.InitializeComponent();
        }
    }
}
