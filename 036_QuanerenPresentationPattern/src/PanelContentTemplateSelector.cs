using Quaneren.Presentation.Core;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// Class to select the corresponding template for the main editor panel, depending on the type of ViewModel of the editor
    /// It is also necessary to indicate the enabling flag of the scroll bar (in this case in the control will be displayed
    /// scrollable content of the viewmodel, and not the content occupying the available space)
    /// </summary>
    public class PanelContentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Templates are found by key from the container, so both keys must be reachable in its
        /// resources.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Without a FrameworkElement there is no resource lookup, so the default selection is
            // used.
            if (!(container is FrameworkElement frameworkElement))
                return base.SelectTemplate(item, container);

            // Items that are not IViewScrollable get the auto-sizing template; a missing resource
            // returns null.
            if (item is IViewScrollable view && view.IsScrollingEnabled)
                return frameworkElement.TryFindResource("ScrollablePanelContentTemplate") as DataTemplate;
            else
                return frameworkElement.TryFindResource("AutoSizingPanelContentTemplate") as DataTemplate;
        }
    }
}
