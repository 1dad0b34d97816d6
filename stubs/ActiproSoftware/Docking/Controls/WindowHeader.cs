// Stand-in helper for the Actipro docking windows, which no registry serves: the tab header of a
// docking window (its image and Title; documents add a close button).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ActiproSoftware.Windows.Controls.Docking.Controls
{
    internal static class WindowHeader
    {
        private static readonly BooleanToVisibilityConverter Visibility = new BooleanToVisibilityConverter();

        public static FrameworkElement Create(DockingWindow window)
        {
            var panel = new System.Windows.Controls.StackPanel { Orientation = Orientation.Horizontal };

            var image = new Image { MaxWidth = 16, MaxHeight = 16, Margin = new Thickness(0, 0, 4, 0) };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(DockingWindow.ImageSource)) { Source = window });
            panel.Children.Add(image);

            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(DockingWindow.Title)) { Source = window });
            panel.Children.Add(title);

            if (window is DocumentWindow)
            {
                var close = new Button
                {
                    Content = "\u00D7",
                    Margin = new Thickness(6, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    Focusable = false,
                    ToolTip = Products.Shared.SR.GetString(Products.Shared.SRName.UIAdvancedTabItemCloseButtonToolTip),
                };
                close.SetBinding(UIElement.VisibilityProperty,
                                 new Binding(nameof(DockingWindow.CanClose)) { Source = window, Converter = Visibility });
                close.Click += (s, e) => window.Close();
                panel.Children.Add(close);
            }

            return panel;
        }
    }
}
