using System.Windows;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// The crash message with its Yes/No question, the "create diagnostic file" box and, when
    /// offered, the "enable data collection" box. Yes closes it with a true result.
    /// </summary>
    public partial class UniformCrashingMessageBoxWindow
    {
        public UniformCrashingMessageBoxWindow(string messageBoxText, bool offerDataCollection)
        {
            InitializeComponent();
            MessageText.Text = messageBoxText;
            EnableDataCollectionCheckBox.Visibility = offerDataCollection ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool CreateDiagnosticFile => CreateDiagnosticFileCheckBox.IsChecked == true;

        public bool EnableDataCollection => EnableDataCollectionCheckBox.IsChecked == true;

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
