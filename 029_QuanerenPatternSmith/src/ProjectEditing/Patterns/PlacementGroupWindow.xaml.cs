/*
 * Code-behind for the modal group window; clicking OK sets DialogResult to true, which closes the
 * window and gives the caller's ShowDialog a true result.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    /// <summary>
    /// Modal dialog for multi pattern selections 
    /// </summary>
    public partial class PlacementGroupWindow : UniformWindow
    {
        public PlacementGroupWindow ( )
        {
            InitializeComponent ( );
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
