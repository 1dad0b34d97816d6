namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for ResourceRevisionsView.xaml.</summary>
    public partial class ResourceRevisionsView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="ResourceRevisionsView"/> class.</summary>
        public ResourceRevisionsView()
        {
            // Loads the markup-defined content for the resource revision list.
            this.InitializeComponent();
        }
    }
}
