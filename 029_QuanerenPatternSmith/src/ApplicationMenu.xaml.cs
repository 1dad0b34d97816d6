using System.Windows.Controls;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// The application menu of the main window (file commands, recent projects, CadShot files,
    /// preferences, help), bound to the <see cref="MainWindowContext"/>.
    /// </summary>
    public partial class ApplicationMenu : UserControl
    {
        public ApplicationMenu()
        {
            InitializeComponent();
        }
    }
}
