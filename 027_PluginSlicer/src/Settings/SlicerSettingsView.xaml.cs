/*
 * WPF user control whose whole content is defined in companion XAML.
 */
using System.Windows.Controls;

namespace Plugin.Slicer.Settings
{

    public partial class SlicerSettingsView : UserControl
    {
        public SlicerSettingsView()
        {
            // Builds the XAML-defined elements; named children are null before this call.
            InitializeComponent();
        }
    }
}
