/*
 * Constant names for WPF template parts, following the PART_ naming convention.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.CadShotVision.Presentation
{
	internal class ImageEditorParts
	{
		public const string View = "PART_View";
		public const string Canvas = "PART_Canvas";
		public const string PaintSurface = "PART_PaintSurface";
		public const string Overlay = "PART_Overlay";
	}
}
