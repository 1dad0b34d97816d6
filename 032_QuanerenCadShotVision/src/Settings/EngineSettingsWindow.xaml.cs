using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.CadShotVision.Settings
{
    /// <summary>
    /// Interaction logic for EngineSettingsWindow.xaml
    /// </summary>
    public partial class EngineSettingsWindow
    {
        public EngineSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
