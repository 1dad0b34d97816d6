// Stand-in for the Actipro docking layout elements (SplitContainer, Workspace,
// ToolWindowContainer), which no registry serves: they describe in XAML where a dock site's tool
// windows start. The dock site reads them once: tool windows in a container before the workspace
// of a horizontal split dock at the left, after it at the right (top and bottom for a vertical
// split).
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Controls.Docking
{
    [ContentProperty(nameof(Children))]
    public class SplitContainer
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public Collection<object> Children { get; } = new Collection<object>();
    }

    /// <summary>
    /// The area of the documents.
    /// </summary>
    public class Workspace
    {
    }

    [ContentProperty(nameof(Items))]
    public class ToolWindowContainer
    {
        public Collection<ToolWindow> Items { get; } = new Collection<ToolWindow>();
    }
}
