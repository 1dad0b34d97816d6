/*
 * Provides an attached boolean that, when set on a Ribbon, hides the ribbon's tab row once the
 * ribbon has loaded. Turning the property on subscribes a Loaded handler, and turning it off
 * unsubscribes it. The handler makes every tab unfocusable, squashes the first TabStrip found in
 * the visual tree to zero height, and collapses every Line shape beneath the ribbon. Both searches
 * use one recursive visual-tree walk.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace Quaneren.Common.UI.Behaviors
{
	public class HideRibbonTabs
	{
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
			"Enabled",
			typeof(bool),
			typeof(HideRibbonTabs),
			new PropertyMetadata(false, OnEnabledChanged));

		public static bool GetEnabled(DependencyObject obj)
		{
			return (bool) obj.GetValue(EnabledProperty);
		}

		public static void SetEnabled(DependencyObject obj, bool value)
		{
			obj.SetValue(EnabledProperty, value);
		}

		public static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Setting the property on anything other than a Ribbon has no effect.
			if (!(d is Ribbon ribbon))
				return;

			if (GetEnabled(d))
			{
				// The work waits for Loaded because the template parts searched for below exist
				// only once the visual tree is built, and the handler runs again on every later
				// Loaded.
				ribbon.Loaded += Ribbon_Loaded;
			}
			else
			{
				ribbon.Loaded -= Ribbon_Loaded;
			}
		}

		private static void Ribbon_Loaded(object sender, RoutedEventArgs e)
		{
			var ribbon = sender as Ribbon;
			if (ribbon == null)
				return;

			foreach (var tab in ribbon.Tabs)
			{
				// Tabs stay in the Tabs collection, so they are made unfocusable to keep keyboard
				// focus off tab headers that are no longer shown.
				tab.Focusable = false;
			}

			// The walk lists each parent before its children, in child-index order, so
			// FirstOrDefault takes the TabStrip met first from the top.
			var tabStrip = GetDescendants<TabStrip>(ribbon).FirstOrDefault();
			if (tabStrip != null)
			{
				tabStrip.Height = 0;
			}

			foreach (var line in GetDescendants<Line>(ribbon))
			{
				line.Visibility = Visibility.Collapsed;
			}
		}

		private static List<T> GetDescendants<T>(DependencyObject parent)
			where T : UIElement
		{
			var descendant = new List<T>();
			int count = VisualTreeHelper.GetChildrenCount(parent);

			if (count == 0)
			{
				return new List<T>();
			}

			for (var i = 0; i < count; i++)
			{
				// A child that is not a UIElement becomes null here, so it is neither returned nor
				// searched below.
				var child = VisualTreeHelper.GetChild(parent, i) as UIElement;
				if (child is T)
				{
					descendant.Add(child as T);
				}

				if (child != null)
				{
					descendant.AddRange(GetDescendants<T>(child));
				}
			}

			return descendant;
		}
	}
}
