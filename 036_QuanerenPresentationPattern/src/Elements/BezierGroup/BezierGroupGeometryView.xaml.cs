/*
 * Code-behind for the Bezier group geometry view; its constructor only loads the XAML markup
 * through InitializeComponent.
 */
using Quaneren.Presentation.Core;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public partial class BezierGroupGeometryView : UserControl
    {
        #region Constructors

        public BezierGroupGeometryView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
