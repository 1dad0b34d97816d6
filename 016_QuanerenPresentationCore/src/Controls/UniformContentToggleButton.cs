/*
 * Toggle button with no added behavior; it only redirects its default style lookup to a theme
 * style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformContentToggleButton : ToggleButton
	{
		static UniformContentToggleButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformContentToggleButton), new FrameworkPropertyMetadata(typeof(UniformContentToggleButton)));
		}
	}
}
