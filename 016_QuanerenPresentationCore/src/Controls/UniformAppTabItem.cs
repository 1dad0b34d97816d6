/*
 * Tab item that keys its default style to this type, so the theme style for UniformAppTabItem
 * applies. It adds two dependency properties a template can bind to: an ImageSource, null by
 * default, and a ShowProgressBar flag, false by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformAppTabItem : TabItem
	{
		public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(UniformAppTabItem), new PropertyMetadata(null));
		public static readonly DependencyProperty ShowProgressBarProperty = DependencyProperty.Register("ShowProgressBar", typeof(bool), typeof(UniformAppTabItem), new PropertyMetadata(false));

		static UniformAppTabItem()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformAppTabItem), new FrameworkPropertyMetadata(typeof(UniformAppTabItem)));
		}

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public bool ShowProgressBar
		{
			get
			{
				return (bool)GetValue(ShowProgressBarProperty);
			}
			set
			{
				SetValue(ShowProgressBarProperty, value);
			}
		}
	}
}
