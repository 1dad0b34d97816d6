/*
 * Code-behind for the BarcodeCreationToolPanelView user control, whose constructor only builds the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Interaction logic for BarcodeCreationToolPanelView.xaml
    /// </summary>
    public partial class BarcodeCreationToolPanelView : UserControl
    {
        public BarcodeCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
