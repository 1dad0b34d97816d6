/*
 * Code-behind for the decimal digits window; the constructor only loads its XAML-defined content.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.DecimalDigits
{
    /// <summary>
    /// Interaction logic for DecimalDigitsWindow.xaml
    /// </summary>
    public partial class DecimalDigitsWindow : UniformWindow
    {
        public DecimalDigitsWindow()
        {
            InitializeComponent();
        }
    }
}
