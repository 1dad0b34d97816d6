/*
 * Chooses the item template for pattern collection entries: the tile template or the name
 * template, following the editor context's IsTileLayout flag, looked up as resources from the
 * container element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
	public class PatternCollectionItemTemplateSelector : DataTemplateSelector
	{
		private static PatternCollectionItemTemplateSelector _default;

		/// <summary>
		/// One shared instance is created on first access and reused after that.
		/// </summary>
		public static PatternCollectionItemTemplateSelector Default => _default ?? (_default = new PatternCollectionItemTemplateSelector());

		/// <summary>
		/// Returns null when the container is not a FrameworkElement, the item is not a
		/// PatternCollectionItem, its configuration's data source is not an EditorWindowContext, or
		/// the found resource is not a DataTemplate; FindResource itself throws if the key is
		/// missing.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(container is FrameworkElement element))
			{
				return null;
			}

			if (!(item is PatternCollectionItem pattern))
			{
				return null;
			}

			if (!(pattern.Configuration.DataSource is EditorWindowContext context))
			{
				return null;
			}

			DataTemplate template = context.PatternCollectionManager.IsTileLayout ?
				element.FindResource("TileItemTemplate") as DataTemplate :
				element.FindResource("NameItemTemplate") as DataTemplate;

			return template;
		}
	}
}
