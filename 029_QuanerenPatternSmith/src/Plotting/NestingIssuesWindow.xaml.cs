using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Plotting
{
    /// <summary>
    /// Shows NestingIssuesDialog: which issues the current nest has; Continue plots anyway,
    /// Cancel stops.
    /// </summary>
    public partial class NestingIssuesWindow : UniformWindow
    {
        public NestingIssuesWindow()
        {
            InitializeComponent();
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
