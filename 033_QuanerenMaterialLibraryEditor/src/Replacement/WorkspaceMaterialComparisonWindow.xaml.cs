/*
 * Code-behind for the comparison window; it only loads its markup, and its behavior comes from the
 * view model assigned as DataContext.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    /// <summary>
    /// Interaction logic for WorkspaceMaterialComparisonWindow.xaml
    /// </summary>
    public partial class WorkspaceMaterialComparisonWindow : UniformWindow
    {
        public WorkspaceMaterialComparisonWindow()
        {
            InitializeComponent();
        }
    }
}
