/*
 * Code-behind for the workspace materials view, which only loads its XAML markup through
 * InitializeComponent.
 */
using Quaneren.Presentation.Core.Controls;
using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor.WorkspaceManagement
{
    /// <summary>
    /// Interaction logic for WorkspaceMaterialsView.xaml
    /// </summary>
    public partial class WorkspaceMaterialsView : UserControl
    {
        public WorkspaceMaterialsView()
        {
            InitializeComponent();
        }
    }
}
