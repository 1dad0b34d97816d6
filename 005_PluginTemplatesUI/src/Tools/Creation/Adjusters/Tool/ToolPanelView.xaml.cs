using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.Tool
{
    public partial class ToolPanelView : UserControl
    {
        /// <summary>
        /// Panel shown while creating a tool adjuster. It has no content of its own.
        /// </summary>
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
