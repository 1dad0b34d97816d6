namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for SearchIconsView.xaml.</summary>
    public partial class SearchIconsView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="SearchIconsView"/> class.</summary>
        public SearchIconsView()
        {
            // Loads the markup-defined content for the icon search view.
            this.InitializeComponent();
        }
    }
}
