/*
 * A user control whose look and behaviour are defined entirely in its XAML.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PatternOptimizationView.xaml
    /// </summary>
    public partial class PatternOptimizationView : UserControl
    {
        public PatternOptimizationView()
        {
            // Builds the control from its markup; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
