/*
 * Status bar code-behind that only loads its XAML layout.
 */
using System.Windows.Controls.Primitives;

namespace Plugin.Slicer {

    public partial class SlicerWindowStatusBar : StatusBar {

        public SlicerWindowStatusBar() {
            InitializeComponent();
        }
    }
}
