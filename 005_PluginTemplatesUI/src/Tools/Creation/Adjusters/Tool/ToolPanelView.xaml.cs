using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.Tool
{
    public partial class ToolPanelView : UserControl
    {
        /// <summary>
        /// Panel shown while creating a tool adjuster: the properties view of the tool, where its
        /// variable name is set.
        /// </summary>
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
