/*
 * Radio button that only redirects its default style lookup to a theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformCheckmarkButton : RadioButton
	{
		static UniformCheckmarkButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformCheckmarkButton), new FrameworkPropertyMetadata(typeof(UniformCheckmarkButton)));
		}
	}
}
