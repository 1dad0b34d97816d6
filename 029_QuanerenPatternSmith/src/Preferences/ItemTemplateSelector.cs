/*
 * Chooses the data template for each item from resources reachable by the container: header-only
 * option items get HeaderItemTemplate, and every other item, including non-option objects, gets
 * OptionItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences
{
	public class ItemTemplateSelector : DataTemplateSelector
	{
		static ItemTemplateSelector _default;

		public static ItemTemplateSelector Default => _default ?? (_default = new ItemTemplateSelector());

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(container is FrameworkElement element))
				return null;

			string key = (item is OptionItemContext oic && oic.IsHeaderOnly) ? "HeaderItemTemplate" : "OptionItemTemplate";
			return element.TryFindResource(key) as DataTemplate;
		}
	}
}
