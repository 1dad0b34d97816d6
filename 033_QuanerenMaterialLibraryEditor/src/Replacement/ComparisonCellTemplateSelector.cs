/*
 * Chooses how a comparison cell is drawn. A changed property row gets the template stored under
 * HasChangeDataTemplateKey, and an unchanged row gets the one under NoChangeDataTemplateKey; both
 * are looked up as resources from the cell's element. Other items fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    public class ComparisonCellTemplateSelector : DataTemplateSelector
    {
        static ComparisonCellTemplateSelector _default;
        public static ComparisonCellTemplateSelector Default => _default ?? (_default = new ComparisonCellTemplateSelector());

        public const string NoChangeDataTemplateKey = "NoChangeDataTemplate";
        public const string HasChangeDataTemplateKey = "HasChangeDataTemplate";

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PropertyComparisonItem propertyItem && container is FrameworkElement element)
            {
                // TryFindResource returns null when the key is missing, so the cell ends up with
                // no template instead of throwing.
                if (propertyItem.IsChanged) return element.TryFindResource(HasChangeDataTemplateKey) as DataTemplate;
                else return element.TryFindResource(NoChangeDataTemplateKey) as DataTemplate;
            }
            else return base.SelectTemplate(item, container);
        }
    }
}
