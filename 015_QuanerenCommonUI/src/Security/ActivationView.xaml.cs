/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Common.UI.Security
{
    public partial class ActivationView : UserControl
    {

        public ActivationView()
        {
            InitializeComponent();
        }

    }
}
