using System.Windows;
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

        /// <summary>
        /// The OK button closes the window as accepted; its command writes the settings back.
        /// </summary>
        private void Accept(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
