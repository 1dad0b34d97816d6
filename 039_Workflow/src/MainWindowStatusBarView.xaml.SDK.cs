/*
 * Code-behind for the main window's status bar; its constructor only loads the matching XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workflow {
    /// <summary>
    /// Interaction logic for MainWindowStatusBarView.xaml
    /// </summary>
    public partial class MainWindowStatusBarView : System.Windows.Controls.Primitives.StatusBar {
        public MainWindowStatusBarView() {
            InitializeComponent();
        }
    }
}
