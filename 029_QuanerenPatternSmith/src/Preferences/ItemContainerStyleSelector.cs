/*
 * Chooses the container style for each item from resources reachable by the container: header-only
 * option items get HeaderItemContainerStyle, all other items OptionItemContainerStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences
{
	public class ItemContainerStyleSelector : StyleSelector
	{
		static ItemContainerStyleSelector _default;

		public static ItemContainerStyleSelector Default => _default ?? (_default = new ItemContainerStyleSelector());

		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (!(container is FrameworkElement element))
				return null;

			string key = (item is OptionItemContext oic && oic.IsHeaderOnly) ? "HeaderItemContainerStyle" : "OptionItemContainerStyle";
			// Null when the key is not found or the resource is not a Style.
			return element.TryFindResource(key) as Style;
		}
	}
}
