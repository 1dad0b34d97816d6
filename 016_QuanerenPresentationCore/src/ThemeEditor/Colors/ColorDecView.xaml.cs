using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Colors
{
    /// <summary>
    /// Interaction logic for ColorDecView.xaml
    /// </summary>
    public partial class ColorDecView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initialises a color DEC view.
        /// </summary>
        public ColorDecView() {
            // Loads the layout defined in the XAML part of this control.
            InitializeComponent();
        }

        #endregion
    }
}
