namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for SelectIconSizeView.xaml.</summary>
    public partial class SelectIconSizeView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="SelectIconSizeView"/> class.</summary>
        public SelectIconSizeView()
        {
            // Loads the markup-defined content for the icon size picker.
            this.InitializeComponent();
        }
    }
}
