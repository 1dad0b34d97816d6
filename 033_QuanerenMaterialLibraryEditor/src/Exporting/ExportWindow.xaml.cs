/*
 * Code-behind of the export window: the Export button closes the dialog with DialogResult true,
 * which ExportDialog.ShowDialog takes as confirmation.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Exporting
{
    public partial class ExportWindow : UniformWindow
    {
        /// <summary>
        /// ExportDialog.ShowDialog supplies the DataContext and owner.
        /// </summary>
        public ExportWindow()
        {
            InitializeComponent();
        }

        private void ExportButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
