/*
 * Code-behind for the Bezier group properties view; its constructor only loads the XAML markup
 * through InitializeComponent.
 */
using Quaneren.Presentation.Core;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public partial class BezierGroupPropertiesView : UserControl
    {
        #region Constructors

        public BezierGroupPropertiesView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
