using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Launcher
{
    /// <summary>
    /// The splash shown while the material library starts, in the dark theme.
    /// </summary>
    public partial class DarkSplashView : UserControl
    {
        public DarkSplashView()
        {
            InitializeComponent();
        }
    }
}
