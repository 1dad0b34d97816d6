/*
 * Code-behind for the preset item user control; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public partial class OffsetPresetItem : UserControl
    {
        public OffsetPresetItem()
        {
            InitializeComponent();
        }
    }
}
