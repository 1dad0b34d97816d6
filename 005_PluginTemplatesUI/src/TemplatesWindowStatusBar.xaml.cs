using System.Windows.Controls.Primitives;

namespace Plugin.Templates.UI
{
    public partial class TemplatesWindowStatusBar
    {
        /// <summary>
        /// Builds the status bar from markup; it shows the TemplatesWindowStatusBarContext values.
        /// </summary>
        public TemplatesWindowStatusBar()
        {
            InitializeComponent();
        }
    }
}
