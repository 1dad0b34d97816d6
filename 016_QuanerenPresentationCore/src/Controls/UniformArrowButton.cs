/*
 * A `Button` with a `Direction` dependency property, defaulting to `Left`, and a default style key
 * of its own, so a theme style keyed on this type can read `Direction`.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformArrowButton:Button
	{
		public static readonly DependencyProperty DirectionProperty =
			DependencyProperty.Register("Direction", typeof(Direction),
				typeof(UniformArrowButton), new PropertyMetadata(Direction.Left));

		static UniformArrowButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformArrowButton), new FrameworkPropertyMetadata(typeof(UniformArrowButton)));
		}

		public Direction Direction
		{
			get => (Direction) GetValue(DirectionProperty);
			set => SetValue(DirectionProperty, value);
		}
	}
}
