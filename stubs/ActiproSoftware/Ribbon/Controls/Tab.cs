// Stand-in for the Actipro ribbon Tab, which no registry serves: a tab whose header is its Label and
// whose content is its groups, laid out in a row.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    [ContentProperty(nameof(Items))]
    public class Tab : TabItem
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(Tab), new PropertyMetadata(null, OnLabelChanged));

        private readonly ItemsControl _groups = new ItemsControl
        {
            Focusable = false,
            IsTabStop = false,
            ItemsPanel = new ItemsPanelTemplate(CreateRow()),
        };

        public Tab()
        {
            Content = _groups;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// The groups (or other controls) of the tab.
        /// </summary>
        public ItemCollection Items => _groups.Items;

        private static FrameworkElementFactory CreateRow()
        {
            var row = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            row.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, Orientation.Horizontal);
            return row;
        }

        private static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Tab)d).Header = e.NewValue;
        }
    }
}
