// Stand-in for the Actipro ribbon's tab-change event arguments, which no registry serves: the
// tab that was selected and the tab that is selected now (either may be null).
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class TabPropertyChangedRoutedEventArgs : RoutedEventArgs
    {
        public TabPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, Tab oldValue, Tab newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Tab OldValue { get; }

        public Tab NewValue { get; }
    }

    public delegate void TabPropertyChangedRoutedEventHandler(object sender, TabPropertyChangedRoutedEventArgs e);
}
