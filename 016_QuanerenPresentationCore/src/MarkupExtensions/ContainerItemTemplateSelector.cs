using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Container item template selector that choose a <see cref="DataTemplate"/> or <see cref="DataTemplateSelector"/> depending on the rendering parent.
    /// </summary>
    public class ContainerItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the template used when a new item is rendered as popup item.
        /// </summary>
        public DataTemplate PopupItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template selector used when a new item is rendered as popup item.
        /// </summary>
        public DataTemplateSelector PopupItemTemplateSelector { get; set; }

        /// <summary>
        /// Gets or sets the template used when a new item is rendered as selection box item.
        /// </summary>
        public DataTemplate SelectionBoxItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the type of the parent container used to determine the rendering type.
        /// </summary>
        public System.Type ParentType { get; set; }

        /// <summary>
        /// Resolve the <see cref="DataTemplate"/> used to render a new popup item.
        /// </summary>
        /// <param name="item">The current item to render.</param>
        /// <param name="container">The containing parent of the new popup item.</param>
        /// <returns>The selected template.</returns>
        private DataTemplate GetPopupItemTemplate(object item, DependencyObject container)
        {
            // A selector, when set, takes precedence over PopupItemTemplate.
            if (PopupItemTemplateSelector == null)
            {
                return PopupItemTemplate;
            }

            return PopupItemTemplateSelector.SelectTemplate(item, container);
        }

        /// <summary>
        /// Selects a template based on the data object and the type of ancestors.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>Returns a DataTemplate or null. Template can be null.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Finds whether the container sits inside a ListBoxItem within ParentType. No such
            // ancestor means the item is drawn in the selection box.
            var popupItem = VisualContentHelper.FindAncestorInParent<ListBoxItem>(container, ParentType);
            if (popupItem == null)
            {
                return SelectionBoxItemTemplate;
            }

            return GetPopupItemTemplate(item, container);
        }
    }
}
