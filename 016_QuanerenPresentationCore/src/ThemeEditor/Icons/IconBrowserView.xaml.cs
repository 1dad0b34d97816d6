namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for IconBrowserView.xaml.
    /// </summary>
    public partial class IconBrowserView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="IconBrowserView"/> class.</summary>
        public IconBrowserView()
        {
            // Loads the markup-defined content for the icon browser.
            this.InitializeComponent();
        }
    }
}
