/*
 * Code-behind for the modal presets window; the constructor only loads the XAML markup, and the
 * behavior comes from the bound context.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public partial class OffsetPresetsWindow : UniformWindow
    {
        public OffsetPresetsWindow()
        {
            InitializeComponent();
        }
    }
}
