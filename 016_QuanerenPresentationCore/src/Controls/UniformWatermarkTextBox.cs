/*
 * Text box derived from UniformTextBox that adds a HintText string property, null by default, and
 * keys its default style to this type so a theme template can read the hint.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformWatermarkTextBox : UniformTextBox
	{
		public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(UniformWatermarkTextBox), new PropertyMetadata(null));

		static UniformWatermarkTextBox()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformWatermarkTextBox), new FrameworkPropertyMetadata(typeof(UniformWatermarkTextBox)));
		}

		public string HintText
		{
			get { return (string)GetValue(HintTextProperty); }
			set { SetValue(HintTextProperty, value); }
		}
	}
}
