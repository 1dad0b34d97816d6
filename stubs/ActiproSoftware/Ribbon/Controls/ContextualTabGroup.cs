// Stand-in for the Actipro ContextualTabGroup, which no registry serves: a group of tabs the ribbon
// shows after its own tabs.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    [ContentProperty(nameof(Items))]
    public class ContextualTabGroup : DependencyObject
    {
        public ObservableCollection<Tab> Items { get; } = new ObservableCollection<Tab>();
    }
}
