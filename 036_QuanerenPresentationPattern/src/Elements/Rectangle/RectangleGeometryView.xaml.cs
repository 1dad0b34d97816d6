/*
 * Code-behind for the rectangle geometry panel; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    public partial class RectangleGeometryView : UserControl
    {
        #region Constructors

        public RectangleGeometryView() => InitializeComponent();

        #endregion Constructors
    }

    #endregion Classes
}
