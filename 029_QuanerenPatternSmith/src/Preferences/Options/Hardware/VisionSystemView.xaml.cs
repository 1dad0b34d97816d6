/*
 * A WPF user control whose constructor just builds its markup-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Hardware
{
    public partial class VisionSystemView : UserControl
    {
        public VisionSystemView()
        {
            InitializeComponent();
        }
    }
}
