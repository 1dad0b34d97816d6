using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// The view of one project document in the main window's dock: its editors and their context
    /// menus, all bound to the ProjectDocument.
    /// </summary>
    public partial class ProjectDocumentView : UserControl
    {
        public ProjectDocumentView()
        {
            InitializeComponent();
        }
    }
}
