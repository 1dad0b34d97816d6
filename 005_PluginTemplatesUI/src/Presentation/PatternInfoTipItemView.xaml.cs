/*
 * Code-behind for this user control, whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Plugin.Templates.UI.Presentation
{
    public partial class PatternInfoTipItemView : UserControl
    {
        public PatternInfoTipItemView()
        {
            InitializeComponent();
        }
    }
}
