using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Digitizing
{
    /// <summary>
    /// Interaction logic for DigitizePatternWindow.xaml. DataContext: DigitizePatternDialog; OK (enabled once a
    /// pattern has been digitized) closes with a true result.
    /// </summary>
    public partial class DigitizePatternWindow : UniformWindow
    {
        public DigitizePatternWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
