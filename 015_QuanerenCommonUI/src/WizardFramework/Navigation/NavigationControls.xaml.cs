using System.Windows.Controls;

namespace Quaneren.Common.UI.WizardFramework.Navigation
{
    /// <summary>
    /// The navigation buttons of a wizard (back, next, finish, cancel); its data context is the
    /// wizard's ScreenHost, whose current screen gives the commands.
    /// </summary>
    public partial class NavigationControls : UserControl
    {
        public NavigationControls()
        {
            InitializeComponent();
        }
    }
}
