/*
 * Code-behind for the Bezier group properties view, whose constructor only loads its XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;


namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    /// <summary>
    /// Interaction logic for BezierGroupPropertiesView.xaml
    /// </summary>
    public partial class BezierGroupPropertiesView : UserControl
    {
        public BezierGroupPropertiesView()
        {
            InitializeComponent();
        }
    }
}
