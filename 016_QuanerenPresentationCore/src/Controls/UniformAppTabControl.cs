/*
 * Tab control whose generated tab containers are UniformAppTabItem. It keys its default style to
 * this type and adds two dependency properties: a BottomTabs ItemsControl, null by default, and a
 * TabStripMinSize, zero by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformAppTabControl : TabControl
	{
		public static readonly DependencyProperty BottomTabsProperty = DependencyProperty.Register("BottomTabs", typeof(ItemsControl), typeof(UniformAppTabControl), new PropertyMetadata(null));
		/// <summary>
		/// The property is registered as double, so the default must be the double 0.0; an int 0
		/// would make Register throw because the types don't match.
		/// </summary>
		public static readonly DependencyProperty TabStripMinSizeProperty = DependencyProperty.Register("TabStripMinSize", typeof(double), typeof(UniformAppTabControl), new PropertyMetadata(0.0));

		static UniformAppTabControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformAppTabControl), new FrameworkPropertyMetadata(typeof(UniformAppTabControl)));
		}

		/// <summary>
		/// Items that already are UniformAppTabItem serve as their own tabs; any other item is
		/// wrapped in the new container made below.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return (item is UniformAppTabItem);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new UniformAppTabItem();
		}

		public ItemsControl BottomTabs
		{
			get { return (ItemsControl)GetValue(BottomTabsProperty); }
			set { SetValue(BottomTabsProperty, value); }
		}

		public double TabStripMinSize
		{
			get { return (double)GetValue(TabStripMinSizeProperty); }
			set { SetValue(TabStripMinSizeProperty, value); }
		}
	}
}
