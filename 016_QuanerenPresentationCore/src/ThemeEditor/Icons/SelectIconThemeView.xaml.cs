namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for SelectIconThemeView.xaml.</summary>
    public partial class SelectIconThemeView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="SelectIconThemeView"/> class.</summary>
        public SelectIconThemeView()
        {
            // Loads the markup-defined content for the icon theme picker.
            this.InitializeComponent();
        }
    }
}
