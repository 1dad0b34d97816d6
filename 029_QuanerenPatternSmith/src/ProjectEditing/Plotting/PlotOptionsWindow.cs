using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting
{
    public partial class PlotOptionsWindow : UniformWindow
    {
        /// <summary>
        /// Window for the plot options. The dialog sets its DataContext and owner.
        /// </summary>
        public PlotOptionsWindow()
        {
            InitializeComponent();
        }
    }
}
