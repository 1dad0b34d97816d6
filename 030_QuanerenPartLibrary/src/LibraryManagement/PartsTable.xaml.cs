/*
 * Code-behind for the parts table, plus a style selector that picks a group's style from the
 * runtime type of that group's Name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quaneren.PartLibrary.LibraryManagement.GroupDescriptions;

namespace Quaneren.PartLibrary.LibraryManagement
{
	/// <summary>
	/// Interaction logic for PartsTable.xaml
	/// </summary>
	public partial class PartsTable : UserControl
	{
		public PartsTable()
		{
			InitializeComponent();
		}

	}

	public class PartsTableGroupStyleSelector : StyleSelector
	{
		/// <summary>
		/// Maps a group-name type to a resource key; matching is by exact type, so a subclass gets
		/// no style.
		/// </summary>
		private static readonly Dictionary<Type, string> DescriptionStyles = new Dictionary<Type, string>()
		{
			{typeof(PathGroupDescription), "PathGroupDescriptionStyle"},
			{typeof(PropertyValueGroupDescription), "PropertyValueGroupDescriptionStyle"}
		};

		public override Style SelectStyle(object item, DependencyObject container)
		{
			var group = (CollectionViewGroup) item;
			var key = group.Name;

			// Returns null when the group has no name, so WPF falls back to its default style.
			if (key == null)
			{
				return null;
			}

			var element = (FrameworkElement) container;
			var keyType = key.GetType();

			if (!DescriptionStyles.ContainsKey(keyType))
			{
				return null;
			}

			// Searches upward from the container through its resources; a missing resource, or one
			// that is not a Style, gives null.
			var style = element.TryFindResource(DescriptionStyles[keyType]);
			return style as Style;
		}
	}
}
