using System.Windows.Controls;

namespace Quaneren.PatternSmith.Launcher
{
    /// <summary>
    /// The splash shown while PatternSmith starts, in the light theme.
    /// </summary>
    public partial class LightSplashView : UserControl
    {
        public LightSplashView()
        {
            InitializeComponent();
        }
    }
}
