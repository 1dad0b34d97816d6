/*
 * Code-behind for the rectangle properties panel; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    public partial class RectanglePropertiesView : UserControl
    {
        #region Constructors

        public RectanglePropertiesView() => InitializeComponent();

        #endregion Constructors
    }

    #endregion Classes
}
