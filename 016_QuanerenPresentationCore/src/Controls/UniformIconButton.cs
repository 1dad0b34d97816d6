/*
 * Button derived from UniformButton that keys its default style to this type. It adds four
 * dependency properties a theme template can bind to: an Icon image, null by default; an
 * IconLeftOfText flag, true by default; and an icon width and height, each 16 by default.
 */
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformIconButton : UniformButton
	{
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(UniformIconButton), new PropertyMetadata(null));
		public static readonly DependencyProperty IconLeftOfTextProperty = DependencyProperty.Register("IconLeftOfText", typeof(bool), typeof(UniformIconButton), new PropertyMetadata(true));
		/// <summary>
		/// Width and height are registered as int, and each default is the int literal 16; a
		/// default whose type differs from the registered type makes Register throw, so 16.0 would
		/// fail here.
		/// </summary>
		public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(int), typeof(UniformIconButton), new PropertyMetadata(16));
		public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(int), typeof(UniformIconButton), new PropertyMetadata(16));

		static UniformIconButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformIconButton), new FrameworkPropertyMetadata(typeof(UniformIconButton)));
		}

		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public bool IconLeftOfText
		{
			get { return (bool)GetValue(IconLeftOfTextProperty); }
			set { SetValue(IconLeftOfTextProperty, value); }
		}

		public int IconWidth
		{
			get { return (int)GetValue(IconWidthProperty); }
			set { SetValue(IconWidthProperty, value); }
		}

		public int IconHeight
		{
			get { return (int)GetValue(IconHeightProperty); }
			set { SetValue(IconHeightProperty, value); }
		}
	}
}
