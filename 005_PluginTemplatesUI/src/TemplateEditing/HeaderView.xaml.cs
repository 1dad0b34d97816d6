using System.Windows.Controls;

namespace Plugin.Templates.UI.TemplateEditing
{
    /// <summary>
    /// Interaction logic for HeaderView.xaml
    /// </summary>
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup, so named elements are null until it returns.
        /// </summary>
        public HeaderView()
        {
            InitializeComponent();
        }
    }
}
