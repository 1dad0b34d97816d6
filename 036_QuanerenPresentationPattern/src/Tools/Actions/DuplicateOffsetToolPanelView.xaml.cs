/*
 * Panel view for the duplicate-offset tool; its only code loads the XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Pattern.Parameters;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Actions;
public partial class DuplicateOffsetToolPanelView : UserControl
{
    public DuplicateOffsetToolPanelView()
    {
        InitializeComponent();
    }
}
