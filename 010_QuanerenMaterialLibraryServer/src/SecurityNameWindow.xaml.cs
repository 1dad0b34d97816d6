using System.Windows;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Asks for the name of a new security role or computer; the DataContext is a
    /// SecurityNameDialog, whose Name is taken when the window closes with OK.
    /// </summary>
    public partial class SecurityNameWindow
    {
        public SecurityNameWindow()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
