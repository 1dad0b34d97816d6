/*
 * Integer ZOrder ranks given to the editor's render descriptions, so each kind of graphic shares
 * one layer value, from margin at 1 to separators at 8.
 */
namespace Quaneren.PrintedGraphics.Editor {
	
	internal static class GraphicsRenderingZOrders {
		public static readonly int Margin = 1;
		public static readonly int NestOutline = 2;
		public static readonly int Perimeter = 3;
		public static readonly int AlignmentBar = 4;
		public static readonly int Errors = 5;
		public static readonly int MarkerBackground = 6;
		public static readonly int MarkerForeground = 7;
		public static readonly int Separators = 8;
	}
}
