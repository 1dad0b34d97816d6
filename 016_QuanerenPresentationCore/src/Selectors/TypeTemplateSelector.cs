/*
 * Picks a data template by looking up a resource whose key is the item's runtime Type, searching
 * from the container element outward.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Selectors
{
	public class TypeTemplateSelector : DataTemplateSelector
	{
		private static TypeTemplateSelector _default;

		/// <summary>
		/// Created on first read and kept for later reads.
		/// </summary>
		public static TypeTemplateSelector Default => _default ?? (_default = new TypeTemplateSelector());

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(container is FrameworkElement frameworkElement) || item == null)
			{
				return base.SelectTemplate(item, container);
			}

			// Yields null when no resource has that key or when the resource found is not a
			// DataTemplate.
			return frameworkElement.TryFindResource(item.GetType()) as DataTemplate;
		}
	}
}
