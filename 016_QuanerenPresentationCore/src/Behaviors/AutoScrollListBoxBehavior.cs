/*
 * Scrolls a ListBox to the newest item added to its items source once the attached ScrollOnNewItem
 * value changes. That change creates a watcher and hooks Loaded, Unloaded and ItemsSource changes,
 * which rebuild or drop the watcher through a static dictionary keyed by list box, so each box
 * keeps one watcher and one CollectionChanged subscription at a time. Only sources implementing
 * INotifyCollectionChanged are watched.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Behaviors
{
	public static class AutoScrollListBoxBehavior
	{
		public static readonly DependencyProperty ScrollOnNewItemProperty =
			DependencyProperty.RegisterAttached(
				"ScrollOnNewItem",
				typeof(bool),
				typeof(AutoScrollListBoxBehavior),
				new UIPropertyMetadata(false, OnScrollOnNewItemChanged));

		/// <summary>
		/// Shared by every list box using the behavior; it holds each box's live watcher so the old
		/// subscription can be removed before a new one is added.
		/// </summary>
		private static readonly Dictionary<ListBox, ListBoxCollectionWatcher> AssociatedObjects = new Dictionary<ListBox, ListBoxCollectionWatcher>();

		private static void ClearWatcher(ListBox listBox)
		{
			if (!AssociatedObjects.ContainsKey(listBox))
			{
				return;
			}

			AssociatedObjects[listBox].Cleanup();
			AssociatedObjects.Remove(listBox);
		}

		private static void ReloadWatcher(object sender)
		{
			var listBox = (ListBox)sender;
			ClearWatcher(listBox);
			// Rebuilt rather than reused because a watcher captures ItemsSource in its
			// constructor; after a source swap, an old watcher would still listen to the previous
			// collection.
			AssociatedObjects.Add(listBox, new ListBoxCollectionWatcher(listBox));
		}

		private static void ListBox_ItemsSourcePropertyChanged(object sender, EventArgs e)
		{
			ReloadWatcher(sender);
		}

		private static void ListBox_Loaded(object sender, RoutedEventArgs e)
		{
			ReloadWatcher(sender);
		}

		private static void ListBox_Unloaded(object sender, RoutedEventArgs e)
		{
			var listBox = (ListBox)sender;
			ClearWatcher(listBox);
		}

		private static void OnScrollOnNewItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var listBox = (ListBox)sender;
			var oldValue = (bool)e.OldValue;
			var newValue = (bool)e.NewValue;

			if (newValue == oldValue)
			{
				return;
			}

			// A list box already in the dictionary is left as it is, so its Loaded, Unloaded and
			// value-changed handlers are not added a second time here.
			if (AssociatedObjects.ContainsKey(listBox))
			{
				return;
			}

			AssociatedObjects.Add(listBox, new ListBoxCollectionWatcher(listBox));

			listBox.Loaded += ListBox_Loaded;
			listBox.Unloaded += ListBox_Unloaded;
			var descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ListBox));
			descriptor.AddValueChanged(listBox, ListBox_ItemsSourcePropertyChanged);
		}

		public static bool GetScrollOnNewItem(DependencyObject obj)
		{
			return (bool)obj.GetValue(ScrollOnNewItemProperty);
		}

		public static void SetScrollOnNewItem(DependencyObject obj, bool value)
		{
			obj.SetValue(ScrollOnNewItemProperty, value);
		}
	}

	internal class ListBoxCollectionWatcher
	{
		private readonly ListBox _listBox;
		private readonly INotifyCollectionChanged _itemsSource;

		public ListBoxCollectionWatcher(ListBox listBox)
		{
			_listBox = listBox;
			_itemsSource = listBox.ItemsSource as INotifyCollectionChanged;
			if (_itemsSource != null)
			{
				_itemsSource.CollectionChanged += ItemsSource_CollectionChanged;
			}
		}

		public void Cleanup()
		{
			if (_itemsSource != null)
			{
				_itemsSource.CollectionChanged -= ItemsSource_CollectionChanged;
			}
		}

		private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != NotifyCollectionChangedAction.Add ||
				e.NewItems.Count <= 0)
			{
				return;
			}

			// Only the last new item is scrolled to; an Add event carrying three items brings the
			// third into view.
			object item = e.NewItems[e.NewItems.Count - 1];

			// Queued on the dispatcher so the scroll runs after the current CollectionChanged
			// notification has returned, not inside it.
			Application.Current.Dispatcher.BeginInvoke(new Action(() => { _listBox.ScrollIntoView(item); }));
		}
	}
}
