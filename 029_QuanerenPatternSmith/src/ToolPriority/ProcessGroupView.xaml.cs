using System.Windows.Controls;

namespace Quaneren.PatternSmith.ToolPriority
{
    /// <summary>
    /// Interaction logic for ProcessGroupView.xaml
    /// </summary>
    public partial class ProcessGroupView : UserControl
    {
        public ProcessGroupView()
        {
            // Loads the layout declared in the matching XAML.
            InitializeComponent();
        }
    }
}
