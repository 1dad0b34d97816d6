using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Importing
{
    public partial class ImportProgressWindow : UniformWindow
    {
        /// <summary>
        /// ImportProgressDialog.ShowDialog supplies the DataContext and owner.
        /// </summary>
        public ImportProgressWindow()
        {
            InitializeComponent();
        }
    }
}
