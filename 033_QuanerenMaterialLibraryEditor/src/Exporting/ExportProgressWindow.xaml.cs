using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Exporting
{
    public partial class ExportProgressWindow : UniformWindow
    {
        /// <summary>
        /// ExportProgressDialog.ShowDialog supplies the DataContext and owner.
        /// </summary>
        public ExportProgressWindow()
        {
            InitializeComponent();
        }
    }
}
