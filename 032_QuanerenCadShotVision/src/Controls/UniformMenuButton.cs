/*
 * Extends the ribbon menu button with a DisabledIcon image property and makes the control pick up
 * a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.CadShotVision.Controls
{
	public class UniformMenuButton : UniformRibbonMenuButton
	{
		public static readonly DependencyProperty DisabledIconProperty;

		static UniformMenuButton()
		{
			DisabledIconProperty = DependencyProperty.Register("DisabledIcon", typeof(ImageSource), typeof(UniformMenuButton),
				new PropertyMetadata(default(ImageSource)));

			// Without this override the control would keep the base class's default style key and
			// never use a style written for this type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformMenuButton), new FrameworkPropertyMetadata(typeof(UniformMenuButton)));
		}

		public ImageSource DisabledIcon
		{
			get { return (ImageSource)GetValue(DisabledIconProperty); }
			set { SetValue(DisabledIconProperty, value); }
		}
	}
}
