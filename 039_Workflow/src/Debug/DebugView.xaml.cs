using System.Windows.Controls;

namespace Workflow.Debug
{
    /// <summary>
    /// The debug tab: the last events of the pipe to the material library server.
    /// </summary>
    public partial class DebugView : UserControl
    {
        public DebugView()
        {
            InitializeComponent();
        }
    }
}
