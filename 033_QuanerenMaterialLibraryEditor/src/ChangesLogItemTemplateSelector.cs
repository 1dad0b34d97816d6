namespace Quaneren.MaterialLibrary.Editor {
    using Quaneren.Core.IO;
    using Quaneren.Presentation.Core;
    using System.Windows;
    using System.Windows.Controls;


    public class ChangesLogItemTemplateSelector : DataTemplateSelector {
        private static ChangesLogItemTemplateSelector _default;
        public static ChangesLogItemTemplateSelector Default => _default ?? (_default = new ChangesLogItemTemplateSelector());

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (container is FrameworkElement element) {
                return item switch {
                    NamedPipeEventMessageText _ => element.FindResource("TextItemTemplate") as DataTemplate,
                    NamedPipeEventMessageHyperlink _ => element.FindResource("HyperlinkItemTemplate") as DataTemplate,
                    _ => null
                };
            }
            return null;
        }
    }
}
