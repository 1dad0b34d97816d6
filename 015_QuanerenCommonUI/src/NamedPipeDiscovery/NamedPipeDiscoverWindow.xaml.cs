using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.NamedPipeDiscovery
{
    /// <summary>
    /// Interaction logic for NamedPipeDiscoverWindow.xaml
    /// </summary>
    public partial class NamedPipeDiscoverWindow : UniformWindow
    {
        /// <summary>
        /// Holds no logic of its own; all behaviour comes from the data context.
        /// </summary>
        public NamedPipeDiscoverWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Connecting accepts the dialog; the caller reads the selected server.
        /// </summary>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
