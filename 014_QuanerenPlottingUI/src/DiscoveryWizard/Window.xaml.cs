using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Plotting.UI.DiscoveryWizard
{
    /// <summary>
    /// Interaction logic for Window.xaml
    /// </summary>
    public partial class Window : UniformWindow
    {
        /// <summary>
        /// Only loads the XAML; the view has no code of its own.
        /// </summary>
        public Window() {
            InitializeComponent();
        }
    }
}
