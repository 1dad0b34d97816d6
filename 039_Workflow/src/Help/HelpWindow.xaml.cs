using Quaneren.Presentation.Core.Controls;

namespace Workflow.Help
{
    /// <summary>
    /// Shows the product, its licence and the company; its DataContext is the Help.
    /// </summary>
    public partial class HelpWindow : UniformWindow
    {
        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}
