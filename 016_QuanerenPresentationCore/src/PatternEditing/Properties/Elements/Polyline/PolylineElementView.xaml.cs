/*
 * Code-behind for the polyline element view; the constructor does nothing beyond loading the XAML
 * markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline
{
    /// <summary>
    /// Interaction logic for PolylineElementView.xaml
    /// </summary>
    public partial class PolylineElementView : UserControl
    {
        public PolylineElementView()
        {
            InitializeComponent();
        }
    }
}
