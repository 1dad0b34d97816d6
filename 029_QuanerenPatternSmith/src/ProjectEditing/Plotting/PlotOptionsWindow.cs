/*
 * Code-behind for the plot options window: it fills four option boxes with enum values and marks
 * the dialog result true when OK is clicked; PlotOptionsDialog opens it modally.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting
{
    public partial class PlotOptionsWindow : UniformWindow
    {
        public PlotOptionsWindow()
        {
            InitializeComponent();
            // Each box lists every member of its enum, so a new member becomes selectable without
            // changes here.
            ParkPositionBox.ItemsSource = System.Enum.GetValues(typeof(Quaneren.Core.Plotting.MachineParkOptions));
            ElementOptimizationBox.ItemsSource = System.Enum.GetValues(typeof(Quaneren.Core.Plotting.Sorting.ElementOptimization));
            CycleOptimizationBox.ItemsSource = System.Enum.GetValues(typeof(Quaneren.Core.Plotting.Sorting.CycleOptimization));
            MarkingOrderBox.ItemsSource = System.Enum.GetValues(typeof(Quaneren.Core.Plotting.Sorting.MarkSortOrder));
        }

        /// <summary>
        /// OK runs ApplyCommand (bound) and closes with a true result.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
