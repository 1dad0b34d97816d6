/*
 * Code-behind for the pattern manager panel, whose constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Plugin.Templates.UI.TemplateEditing.Patterns
{
    public partial class PatternManagerPanel
    {
        public PatternManagerPanel()
        {
            InitializeComponent();
        }
    }
}
