/*
 * Ribbon control whose constructor only loads its XAML markup; its behavior comes from that markup
 * and the Ribbon base class.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Help;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows;

namespace Plugin.Slicer {
    public partial class SlicerWindowRibbon : Ribbon {

        public SlicerWindowRibbon() {
            InitializeComponent();
        }
    }
}
