using System.Windows.Controls.Primitives;

namespace Plugin.Templates.UI
{
    public partial class TemplatesWindowStatusBar
    {
        /// <summary>
        /// Builds an empty status bar from markup; the shown XAML binds nothing.
        /// </summary>
        public TemplatesWindowStatusBar()
        {
            InitializeComponent();
        }
    }
}
