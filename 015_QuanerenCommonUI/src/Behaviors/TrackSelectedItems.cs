/*
 * Keeps a caller-supplied IList in step with a Selector's selection. Setting Enabled to true on a
 * Selector subscribes to SelectionChanged, and setting it to false unsubscribes. The SelectedItems
 * attached property holds the target list, which the handler edits in place with the items each
 * event adds and removes. Nothing is tracked until a list has been attached, and the list is never
 * created here.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quaneren.Common.UI.Behaviors
{
	public class TrackSelectedItems
	{
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
			"Enabled",
			typeof(bool),
			typeof(TrackSelectedItems),
			new PropertyMetadata(false, OnEnabledChanged));

		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.RegisterAttached(
			"SelectedItems",
			typeof(IList),
			typeof(TrackSelectedItems),
			new PropertyMetadata(null));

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
			// Setting Enabled on anything other than a Selector does nothing.
			if (!(d is Selector selector))
				return;

			if (GetEnabled(d))
			{
				selector.SelectionChanged += Selector_SelectionChanged;
			}
			else
			{
				selector.SelectionChanged -= Selector_SelectionChanged;
			}
		}

		public static IList GetSelectedItems(DependencyObject obj)
		{
			return (IList) obj.GetValue(SelectedItemsProperty);
		}

		public static void SetSelectedItems(DependencyObject obj, IList value)
		{
			obj.SetValue(SelectedItemsProperty, value);
		}

		private static void Selector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The list is read from the selector that raised the event; events bubbling up from
			// nested selectors are ignored here.
			if (!ReferenceEquals(sender, e.Source) || !(sender is DependencyObject source))
				return;

			// With no list attached, the event is dropped, so selections made before SelectedItems
			// is set are not copied over later.
			var selectedItems = GetSelectedItems(source);
			if (selectedItems == null)
				return;

			// Added items are appended before removed ones are taken out; whether an item already
			// present ends up in the list twice depends on the list's own Add.
			foreach (var item in e.AddedItems)
			{
				selectedItems.Add(item);
			}

			foreach (var item in e.RemovedItems)
			{
				selectedItems.Remove(item);
			}

			// The same list instance is written back to the attached property after being edited
			// in place.
			SetSelectedItems(source, selectedItems);
		}
	}
}
