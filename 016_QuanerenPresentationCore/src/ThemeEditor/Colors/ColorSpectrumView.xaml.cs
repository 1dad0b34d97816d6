using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Colors
{
    /// <summary>
    /// Interaction logic for ColorSpectrumView.xaml
    /// </summary>
    public partial class ColorSpectrumView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initialises a color spectrum view.
        /// </summary>
        public ColorSpectrumView() {
            // Loads the layout defined in the XAML part of this control.
            InitializeComponent();
        }

        #endregion
    }
}
