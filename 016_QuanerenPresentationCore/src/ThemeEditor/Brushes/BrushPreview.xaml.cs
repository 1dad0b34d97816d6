using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Interaction logic for BrushPreview.xaml
    /// </summary>
    public partial class BrushPreview : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initialises a brush preview.
        /// </summary>
        public BrushPreview() {
            // Loads the layout defined in the XAML part of this control.
            InitializeComponent();
        }

        #endregion
    }
}
