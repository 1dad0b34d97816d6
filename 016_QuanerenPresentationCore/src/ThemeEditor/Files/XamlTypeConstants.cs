/*
 * Simple type names of the five resource kinds, matching the element types the XAML processor can
 * write, kept as plain strings.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
	public static class XamlTypeConstants
	{
		public static readonly string SolidColorBrush = "SolidColorBrush";
		public static readonly string LinearGradientBrush = "LinearGradientBrush";
		public static readonly string RadialGradientBrush = "RadialGradientBrush";
		public static readonly string Thickness = "Thickness";
		public static readonly string CornerRadius = "CornerRadius";
	}
}
