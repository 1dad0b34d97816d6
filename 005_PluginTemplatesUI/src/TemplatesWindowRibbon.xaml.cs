using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Plugin.Templates.UI.Settings;

namespace Plugin.Templates.UI
{
    public partial class TemplatesWindowRibbon
    {
        /// <summary>
        /// Builds the ribbon's four tabs (controls, variables, view, debug) from markup.
        /// </summary>
        public TemplatesWindowRibbon()
        {
            InitializeComponent();
        }
    }
}
