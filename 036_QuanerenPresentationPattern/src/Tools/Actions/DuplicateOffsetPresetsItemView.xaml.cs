/*
 * Code-behind for a WPF user control that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// Interaction logic for DuplicateOffsetPresetsItemView.xaml
    /// </summary>
    public partial class DuplicateOffsetPresetsItemView : UserControl
    {
        public DuplicateOffsetPresetsItemView()
        {
            InitializeComponent();
        }
    }
}
