using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.ProductCreate.Copy
{
    public partial class CopyProductWindow : UniformWindow
    {
        public CopyProductWindow()
        {
            InitializeComponent();
        }
    }
}
