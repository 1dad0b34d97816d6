using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class ProgressWindow : UniformWindow
    {
        /// <summary>
        /// ProgressDialog.ShowDialog supplies the DataContext and owner.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
