using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Colors
{
    /// <summary>
    /// Interaction logic for ColorHslaView.xaml
    /// </summary>
    public partial class ColorHslaView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initialises a color HSLA view.
        /// </summary>
        public ColorHslaView() {
            // Loads the layout defined in the XAML part of this control.
            InitializeComponent();
        }

        #endregion
    }
}
