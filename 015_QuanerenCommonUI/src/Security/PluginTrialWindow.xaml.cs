using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.Security
{
    public partial class PluginTrialWindow : UniformWindow
    {

        /// <summary>
        /// Code-behind only loads the XAML. PluginTrialDialog.Show sets the DataContext, the owner
        /// and the title.
        /// </summary>
        public PluginTrialWindow()
        {
            InitializeComponent();
        }

    }
}
