/*
 * Code-behind for the dock workspace user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Plugin.Slicer {

    public partial class SlicerWindowDockWorkspace : UserControl {

        public SlicerWindowDockWorkspace() {
            InitializeComponent();
        }
    }
}
