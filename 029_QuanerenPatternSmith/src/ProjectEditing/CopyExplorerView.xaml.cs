/*
 * Code-behind for CopyExplorerView that only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public partial class CopyExplorerView : UserControl
    {
        public CopyExplorerView()
        {
            InitializeComponent();
        }
    }
}
