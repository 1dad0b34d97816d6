using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// Asks for the DXF export options (013 DxfExportOptions is its DataContext) before a DXF is
    /// written; OK keeps the edited options, Cancel stops the export.
    /// </summary>
    public partial class DxfExportOptionsWindow : UniformWindow
    {
        public DxfExportOptionsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
