using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.CadShotVision.IO
{
    /// <summary>
    /// Asks for the output file type; a type button sets the choice through the dialog model's
    /// command and accepts the dialog.
    /// </summary>
    public partial class OutputTypeSelectionWindow : UniformWindow
    {
        public OutputTypeSelectionWindow()
        {
            InitializeComponent();
        }

        private void Accept(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
