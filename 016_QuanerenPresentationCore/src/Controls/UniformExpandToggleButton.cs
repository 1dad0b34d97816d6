/*
 * A `ToggleButton` with an `Orientation` dependency property, defaulting to `Horizontal`. It also
 * has its own default style key, so a style keyed on this type replaces the plain `ToggleButton`
 * look and can read `Orientation`.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformExpandToggleButton : ToggleButton
	{
        public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(Orientation),
				typeof(UniformExpandToggleButton), new PropertyMetadata(Orientation.Horizontal));

		static UniformExpandToggleButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformExpandToggleButton), new FrameworkPropertyMetadata(typeof(UniformExpandToggleButton)));
		}

		public Orientation Orientation
		{
			get => (Orientation) GetValue(OrientationProperty);
			set => SetValue(OrientationProperty, value);
		}
	}
}
