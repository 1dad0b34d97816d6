using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Colors
{
    /// <summary>
    /// Interaction logic for ColorHexView.xaml
    /// </summary>
    public partial class ColorHexView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initialises a color hex view.
        /// </summary>
        public ColorHexView() {
            // Loads the layout defined in the XAML part of this control.
            InitializeComponent();
        }

        #endregion
    }
}
