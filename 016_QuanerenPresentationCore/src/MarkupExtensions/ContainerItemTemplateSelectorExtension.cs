using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Container item template selector that choose a <see cref="DataTemplate"/> or <see cref="DataTemplateSelector"/> depending on the rendering parent.
    /// </summary>
    public class ContainerItemTemplateSelectorExtension : MarkupExtension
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

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A new selector is created on every use, copying the values set at that moment.
            return new ContainerItemTemplateSelector
            {
                PopupItemTemplate = PopupItemTemplate,
                PopupItemTemplateSelector = PopupItemTemplateSelector,
                SelectionBoxItemTemplate = SelectionBoxItemTemplate,
                ParentType = ParentType
            };
        }
    }
}
