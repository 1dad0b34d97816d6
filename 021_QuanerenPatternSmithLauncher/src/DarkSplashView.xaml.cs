using System.Windows.Controls;

namespace Quaneren.PatternSmith.Launcher
{
    /// <summary>
    /// The splash shown while PatternSmith starts, in the dark theme.
    /// </summary>
    public partial class DarkSplashView : UserControl
    {
        public DarkSplashView()
        {
            InitializeComponent();
        }
    }
}
