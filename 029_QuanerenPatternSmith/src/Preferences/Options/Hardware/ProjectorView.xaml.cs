/*
 * Code-behind that only loads the projector options XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Hardware
{

    public partial class ProjectorView : UserControl
    {
        public ProjectorView()
        {
            InitializeComponent();
        }
    }
}
