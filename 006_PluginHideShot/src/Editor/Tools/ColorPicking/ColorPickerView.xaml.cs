/*
 * Code-behind for a WPF user control that only loads its XAML and exposes two fixed cursor offset
 * constants.
 */
using System.Windows.Controls;

namespace Plugin.HideShot.Editor.Tools.ColorPicking
{
    public partial class ColorPickerView : UserControl
    {
        public ColorPickerView()
        {
            InitializeComponent();
        }

        public const double CursorCenterOffsetX = 10;
        public const double CursorCenterOffsetY = 35;
    }
}
