/*
 * Code-behind for the main window's ribbon; its constructor only loads the matching XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workflow {
    /// <summary>
    /// Interaction logic for MainWindowRibbon.xaml
    /// </summary>
    public partial class MainWindowRibbon : ActiproSoftware.Windows.Controls.Ribbon.Ribbon {
        public MainWindowRibbon() {
            InitializeComponent();
        }
    }
}
