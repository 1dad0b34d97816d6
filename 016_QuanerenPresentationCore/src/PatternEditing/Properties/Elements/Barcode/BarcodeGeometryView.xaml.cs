/*
 * Code-behind for a XAML user control; its constructor only calls InitializeComponent to load the
 * markup, with no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    public partial class BarcodeGeometryView : UserControl
    {
        public BarcodeGeometryView()
        {
            InitializeComponent();
        }
    }
}
