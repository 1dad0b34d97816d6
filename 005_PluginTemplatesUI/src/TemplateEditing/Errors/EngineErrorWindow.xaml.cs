/*
 * Code-behind for the engine error window; its constructor only loads the layout declared in XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.TemplateEditing.Errors
{
    /// <summary>
    /// Interaction logic for EngineErrorWindow.xaml
    /// </summary>
    public partial class EngineErrorWindow : UniformWindow
    {
        public EngineErrorWindow()
        {
            InitializeComponent();
        }
    }
}
