/*
 * Code-behind for a WPF user control: the constructor only loads the XAML-defined content through
 * InitializeComponent, and the two public constants are not used within this class.
 */
using System.Drawing;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SharpDX;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Size = SharpDX.Size2F;

namespace Quaneren.CadShotVision.Tools.ColorPicking
{
	/// <summary>
	/// Interaction logic for ColorPickerView.xaml
	/// </summary>
	public partial class ColorPickerView : UserControl
	{
		public const double CursorCenterOffsetX = 10;
		public const double CursorCenterOffsetY = 35;

		public ColorPickerView()
		{
			InitializeComponent();
		}
	}
}
