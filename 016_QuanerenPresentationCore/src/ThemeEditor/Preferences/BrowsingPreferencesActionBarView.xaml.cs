using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Preferences
{
    public partial class BrowsingPreferencesActionBarView : UserControl
    {
        public BrowsingPreferencesActionBarView()
        {
            // Loads the XAML-defined content.
            this.InitializeComponent();
        }

        /// <summary>
        /// A true dialog result closes the window and hands the edited preferences back to
        /// BrowsingPreferencesDialog.ShowDialog; Cancel closes it with false.
        /// </summary>
        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
