/*
 * Code-behind whose constructor only loads the action bar's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public partial class XamlNamespaceAliasActionBarView : UserControl
    {
        public XamlNamespaceAliasActionBarView()
        {
            this.InitializeComponent();
        }
    }
}
