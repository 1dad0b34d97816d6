using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Conversion.Pdf.Dialog
{
    /// <summary>
    /// Interaction logic for PdfLayerWindow.xaml
    /// </summary>
    public partial class PdfLayerWindow : Presentation.Core.Controls.UniformWindow
    {
        /// <summary>
        /// Window view; all state lives in the PdfLayerWindowContext set as DataContext.
        /// </summary>
        public PdfLayerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The OK button closes the dialog with a true result; Cancel closes it through IsCancel.
        /// </summary>
        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
