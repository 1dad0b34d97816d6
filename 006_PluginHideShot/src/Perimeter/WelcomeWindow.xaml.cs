using Quaneren.Presentation.Core.Controls;

namespace Plugin.HideShot.Perimeter
{
    /// <summary>
    /// The first-use explanation of HideShot's markers and tools; WelcomeDialog shows it.
    /// </summary>
    public partial class WelcomeWindow : UniformWindow
    {
        public WelcomeWindow()
        {
            InitializeComponent();
        }
    }
}
