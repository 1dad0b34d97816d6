/*
 * Code-behind for the resource browser view; its constructor only loads the XAML markup.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    public partial class ResourceBrowserView
    {
        public ResourceBrowserView()
        {
            InitializeComponent();
        }
    }
}
