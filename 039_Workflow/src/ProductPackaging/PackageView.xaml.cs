using System.Windows.Controls;

namespace Workflow.ProductPackaging
{
    /// <summary>
    /// The package tab: material trees waiting to be packaged, the destinations they are dropped
    /// on, the files written there and the operations running.
    /// </summary>
    public partial class PackageView : UserControl
    {
        public PackageView()
        {
            InitializeComponent();
        }
    }
}
