using Quaneren.Presentation.Core.Controls;

namespace Workflow.Preferences
{
    /// <summary>
    /// Hosts the configuration; its DataContext is the ConfigContext. Changes apply as they are
    /// made.
    /// </summary>
    public partial class ConfigurationWindow : UniformWindow
    {
        public ConfigurationWindow()
        {
            InitializeComponent();
        }
    }
}
