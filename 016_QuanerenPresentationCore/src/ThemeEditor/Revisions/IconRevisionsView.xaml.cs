namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for IconRevisionsView.xaml.</summary>
    public partial class IconRevisionsView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="IconRevisionsView"/> class.</summary>
        public IconRevisionsView()
        {
            // Loads the markup-defined content for the icon revision list.
            this.InitializeComponent();
        }
    }
}
