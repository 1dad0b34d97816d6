using System.Windows;

namespace Quaneren.CadShotVision.IO
{
    public partial class OutputTypeSelectionWindow
    {
        /// <summary>
        /// A type button chooses the type through the dialog model's command and accepts the dialog.
        /// </summary>
        private void Accept(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
