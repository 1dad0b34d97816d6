/*
 * Code-behind for the welcome user control; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace Quaneren.CadShotVision.Screens
{
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
