/*
 * Code-behind for the message box dialog; construction only loads its markup.
 */
using ActiproSoftware.Windows.Themes;

namespace Quaneren.Presentation.Core
{
    public partial class UniformMessageBoxWindow
    {
        public UniformMessageBoxWindow()
        {
            InitializeComponent();
        }
    }
}
