using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Launcher
{
    /// <summary>
    /// The splash shown while the material library starts, in the light theme.
    /// </summary>
    public partial class LightSplashView : UserControl
    {
        public LightSplashView()
        {
            InitializeComponent();
        }
    }
}
