/*
 * Code-behind for GridLabelColorPickerView; it only builds its XAML content and holds no logic.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
    /// <summary>
    /// Interaction logic for GridLabelColorPickerView.xaml
    /// </summary>
    public partial class GridLabelColorPickerView : UserControl
    {
        public GridLabelColorPickerView()
        {
            InitializeComponent();
        }
    }
}
