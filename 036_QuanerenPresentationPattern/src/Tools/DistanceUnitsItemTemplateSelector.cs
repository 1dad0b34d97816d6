/*
 * Chooses a WPF data template for a DistanceUnits value by looking up a fixed resource key from
 * the container, with Native and Percentage each mapped to their own template and anything else
 * getting null. Default creates one shared selector on first access and returns it afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Pattern.Tools
{
    public class DistanceUnitsItemTemplateSelector : DataTemplateSelector
    {
        //---------- Public Methods ----------
        public static DistanceUnitsItemTemplateSelector Default => _default ?? (_default = new DistanceUnitsItemTemplateSelector());

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // FindResource needs a FrameworkElement so it can search that element's resource tree,
            // so any other container gets no template.
            if (!(container is FrameworkElement element))
            {
                return null;
            }

            switch (item)
            {
                case DistanceUnits units:
                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return element.FindResource("NativeDistanceUnitsTemplate") as DataTemplate;
                        case DistanceUnits.Percentage:
                            return element.FindResource("PercentageDistanceUnitsTemplate") as DataTemplate;
                    }
                    break;
            }

            return null;
        }

        //---------- Fields ----------
        private static DistanceUnitsItemTemplateSelector _default;
    }
}
