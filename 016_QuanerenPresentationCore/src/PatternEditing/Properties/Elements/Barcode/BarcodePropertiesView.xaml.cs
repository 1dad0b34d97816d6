/*
 * Code-behind for a XAML user control; the constructor only loads the markup through
 * InitializeComponent and holds no other logic.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Behaviors;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class BarcodePropertiesView : UserControl
    {
        public BarcodePropertiesView()
        {
            InitializeComponent();
        }
    }
}
