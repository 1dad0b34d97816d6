/*
 * Code-behind for the plotter properties dialog, which closes with a true result on save and false
 * on cancel.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
    /// <summary>
    /// Interaction logic for PropertiesWindow.xaml
    /// </summary>
    public partial class PropertiesWindow : UniformWindow
    {
        public PropertiesWindow() {
            InitializeComponent();
        }

        private void SaveButton_OnClick(object sender, RoutedEventArgs e) {
            // Save keeps the dialog open when the data context builds no plotter. A data context
            // that is not an IPropertiesWindow closes with true without building anything.
            if (DataContext is IPropertiesWindow dataContext && dataContext.MakePlotter() == null) {
                return;
            }
            DialogResult = true;
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }
    }
}
