/*
 * Code-behind for a WPF user control that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// Interaction logic for DuplicateOffsetPresetItemView.xaml
    /// </summary>
    public partial class DuplicateOffsetPresetItemView : UserControl
    {
        public DuplicateOffsetPresetItemView()
        {
            InitializeComponent();
        }
    }
}
