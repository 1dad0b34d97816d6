using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Plugin.Templates.UI.Settings;

namespace Plugin.Templates.UI
{
    public partial class TemplatesWindowRibbon
    {
        /// <summary>
        /// Builds the ribbon's four tabs from markup; each tab is declared empty there.
        /// </summary>
        public TemplatesWindowRibbon()
        {
            InitializeComponent();
        }
    }
}
