using System.Windows.Controls.Primitives;

namespace Plugin.Revolver
{
    /// <summary>
    /// Interaction logic for MainWindowStatusBar.xaml
    /// </summary>
    public partial class MainWindowStatusBar : StatusBar
    {
        /// <summary>
        /// The status bar has no content of its own in XAML.
        /// </summary>
        public MainWindowStatusBar()
        {
            InitializeComponent();
        }
    }
}
