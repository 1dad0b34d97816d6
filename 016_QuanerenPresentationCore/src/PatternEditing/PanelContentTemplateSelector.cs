using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Determines which template to use when displaying the content of a panel, depending on whether the content
    /// is scrollable.
    /// </summary>
    public class PanelContentTemplateSelector : DataTemplateSelector
    {
        #region Methods

        #region Overridable Members

        /// <summary>
        /// Selects the template to use based on the content to be used in the specified container.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Containers that are not FrameworkElements cannot look up resources, so the default
            // choice is used.
            var element = container as FrameworkElement;
            if (element == null)
            {
                return base.SelectTemplate(item, container);
            }

            var scrollableItem = item as IViewScrollable;
            // Content that is not IViewScrollable, or has scrolling turned off, gets the
            // autosizing template.
            if (scrollableItem == null || 
                !scrollableItem.IsScrollingEnabled)
            {
                // TryFindResource returns null if the key is not in scope, and then no template is
                // used.
                return element.TryFindResource("AutosizingPanelContentTemplate") as DataTemplate;
            }

            return element.TryFindResource("ScrollablePanelContentTemplate") as DataTemplate;
        } 

        #endregion

        #endregion
    }
}
