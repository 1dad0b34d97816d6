using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    public partial class IconThemeItemView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public IconThemeItemView()
        {
            InitializeComponent();
        }
    }
}
