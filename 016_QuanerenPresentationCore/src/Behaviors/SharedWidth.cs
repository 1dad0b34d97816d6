/*
 * Makes elements that share a "Group" (or "DebugGroup") attached-property value take the same
 * Width. Setting the property enrolls the element in static tables keyed by the group object, and
 * its SizeChanged handler then pushes each new width to the other members. All three tables are
 * static, so every window and both attached properties share them, and equal group objects under
 * either property form one group. Clearing the property to null removes the whole group from every
 * table, not just this element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class SharedWidth
	{
		/// <summary>
		/// Maps each enrolled element back to its group object so the size handler can find its
		/// peers.
		/// </summary>
		private static readonly Dictionary<FrameworkElement, Object> ElementGroupLookup =
			new Dictionary<FrameworkElement, Object>();

		private static readonly Dictionary<Object, List<FrameworkElement>> GroupElementList =
			new Dictionary<Object, List<FrameworkElement>>();

		/// <summary>
		/// Per group, the largest width any member has reported. A new element joining an existing
		/// group gets this width.
		/// </summary>
		private static readonly Dictionary<Object, Double> GroupSizes = new Dictionary<Object, Double>();

		#region Width Sharing

		/// <summary>
		/// Other members are given the sender's new width, not the recorded maximum. With a
		/// recorded 120 and a change to 100, the maximum stays 120 but every other member is set to
		/// 100.
		/// </summary>
		private static void Element_SizeChanged(Object sender, SizeChangedEventArgs e)
		{
			if(!(sender is FrameworkElement element)) { return; }
			if(!ElementGroupLookup.ContainsKey(element)) { return; }

			Object group = ElementGroupLookup[element];
			if(!GroupSizes.ContainsKey(group)) { return; }

			if(GroupSizes[group] < e.NewSize.Width) { GroupSizes[group] = e.NewSize.Width; }

			// Skips members for which References with the sender is true, so the sender is handled
			// once, below.
			foreach(FrameworkElement member in GroupElementList[group].Where(el => !el.References(element)))
			{
				member.Width = e.NewSize.Width;
			}

			element.Width = e.NewSize.Width;
		}

		public static void UnregisterGroup(Object group)
		{
			GroupSizes.Remove(group);
			GroupElementList.Remove(group);

			// ToList copies the matches first, because removing keys while enumerating the
			// dictionary itself would throw.
			foreach(KeyValuePair<FrameworkElement, Object> groupItem in ElementGroupLookup.Where(i => i.Value.References(group)).ToList())
			{
				ElementGroupLookup.Remove(groupItem.Key);
			}
		}

		private static void OnPropertyGroupChanged(DependencyObject obj,
												   DependencyPropertyChangedEventArgs e)
		{
			if(!(obj is FrameworkElement element)) { return; }

			// A null value tears down the entire old group, which affects every member still in
			// it.
			if(e.NewValue == null)
			{
				if(e.OldValue != null) { UnregisterGroup(e.OldValue); }
				element.SizeChanged -= Element_SizeChanged;
				return;
			}

			// Leaving an old group only drops this element from its list. The group's size entry
			// and the other members stay as they were.
			if(e.OldValue != null && GroupElementList.ContainsKey(e.OldValue)) { GroupElementList[e.OldValue].Remove(element); }
			ElementGroupLookup[element] = e.NewValue;

			if(!GroupElementList.ContainsKey(e.NewValue)) { GroupElementList.Add(e.NewValue, new List<FrameworkElement>()); }

			if(!GroupElementList[e.NewValue].Contains(element)) { GroupElementList[e.NewValue].Add(element); }

			// The first member starts the group at 0. Later joiners take the stored width
			// immediately.
			if(!GroupSizes.ContainsKey(e.NewValue)) { GroupSizes.Add(e.NewValue, 0); }
			else { element.Width = GroupSizes[e.NewValue]; }
			// Unhooking first keeps repeated assignments from attaching the handler more than
			// once.
			element.SizeChanged -= Element_SizeChanged;
			element.SizeChanged += Element_SizeChanged;
		}

		public static readonly DependencyProperty GroupProperty =
			DependencyProperty.RegisterAttached(
				"Group",
				typeof(Object),
				typeof(SharedWidth),
				new UIPropertyMetadata(null, OnPropertyGroupChanged));

		public static Object GetGroup(DependencyObject obj)
		{
			return obj.GetValue(GroupProperty);
		}

		public static void SetGroup(DependencyObject obj, Object value)
		{
			obj.SetValue(GroupProperty, value);
		}

		#endregion

		#region Debug

		/// <summary>
		/// Same logic as the Group handler, with its own delegate so both properties can be
		/// attached and detached independently on one element.
		/// </summary>
		private static void DebugElement_SizeChanged(Object sender, SizeChangedEventArgs e)
		{
			if(!(sender is FrameworkElement element)) { return; }
			if(!ElementGroupLookup.ContainsKey(element)) { return; }

			Object group = ElementGroupLookup[element];
			if(!GroupSizes.ContainsKey(group)) { return; }

			if(GroupSizes[group] < e.NewSize.Width) { GroupSizes[group] = e.NewSize.Width; }

			foreach(FrameworkElement member in GroupElementList[group].Where(el => !el.References(element)))
			{
				member.Width = e.NewSize.Width;
			}

			element.Width = e.NewSize.Width;
		}

		private static void OnPropertyDebugGroupChanged(DependencyObject obj,
														DependencyPropertyChangedEventArgs e)
		{
			if(!(obj is FrameworkElement element)) { return; }

			if(e.NewValue == null)
			{
				if(e.OldValue != null) { UnregisterGroup(e.OldValue); }
				element.SizeChanged -= DebugElement_SizeChanged;
				return;
			}

			if(e.OldValue != null && GroupElementList.ContainsKey(e.OldValue)) { GroupElementList[e.OldValue].Remove(element); }
			ElementGroupLookup[element] = e.NewValue;

			if(!GroupElementList.ContainsKey(e.NewValue)) { GroupElementList.Add(e.NewValue, new List<FrameworkElement>()); }

			if(!GroupElementList[e.NewValue].Contains(element)) { GroupElementList[e.NewValue].Add(element); }

			if(!GroupSizes.ContainsKey(e.NewValue)) { GroupSizes.Add(e.NewValue, 0); }
			else { element.Width = GroupSizes[e.NewValue]; }
			element.SizeChanged -= DebugElement_SizeChanged;
			element.SizeChanged += DebugElement_SizeChanged;
		}

		public static readonly DependencyProperty DebugGroupProperty =
			DependencyProperty.RegisterAttached(
				"DebugGroup",
				typeof(Object),
				typeof(SharedWidth),
				new UIPropertyMetadata(null, OnPropertyDebugGroupChanged));

		public static Object GetDebugGroup(DependencyObject obj)
		{
			return obj.GetValue(DebugGroupProperty);
		}

		public static void SetDebugGroup(DependencyObject obj, Object value)
		{
			obj.SetValue(DebugGroupProperty, value);
		}

		#endregion
	}
}
