namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SelectIconNameView.xaml.
    /// </summary>
    public partial class SelectIconNameView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="SelectIconNameView"/> class.</summary>
        public SelectIconNameView()
        {
            // Loads the markup-defined content for the icon name picker.
            this.InitializeComponent();
        }
    }
}
