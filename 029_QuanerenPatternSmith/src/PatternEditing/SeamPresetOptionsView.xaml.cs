/*
 * Code-behind for the seam preset options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class SeamPresetOptionsView : UserControl
    {
        public SeamPresetOptionsView()
        {
            InitializeComponent();
        }
    }
}
