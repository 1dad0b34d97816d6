namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ImportView.xaml
    /// </summary>
    public partial class ImportView : UserControl
    {
        /// <summary>
        /// Has no logic of its own; the page content comes from the XAML.
        /// </summary>
        public ImportView()
        {
            InitializeComponent();
        }
    }
}
