using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.SharpProbe
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : UniformWindow
    {
        public MainWindow()
        {
            // Loads the markup: the probe's view, bound to its MainWindowContext.
            InitializeComponent();
        }
    }
}
