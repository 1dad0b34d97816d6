/*
 * Asks the user a yes/no question in a window. The caller passes a title, message text and the
 * starting state of the always-show check box, then reads DialogResult. The Yes button sets
 * DialogResult to true and the No button sets it to false, and each then closes the window. Text
 * is a dependency property, so the window's markup can bind to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Interaction logic for CancelConfirmationWindow.xaml
    /// </summary>
    public partial class CancelConfirmationWindow
    {
        

        public CancelConfirmationWindow()
        {
            InitializeComponent();
        }

        public CancelConfirmationWindow(string title, string text, bool alwaysShow)
        {
            InitializeComponent();
            Title = title;
            Text = text;
            AlwaysShowCheckBox.IsChecked = alwaysShow;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, DialogResult can only be set on a window opened with ShowDialog; on any
            // other window, this line throws.
            DialogResult = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CancelConfirmationWindow), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
    }
}
