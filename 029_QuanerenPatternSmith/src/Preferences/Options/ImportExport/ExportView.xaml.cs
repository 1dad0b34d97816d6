namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ExportView.xaml
    /// </summary>
    public partial class ExportView : UserControl
    {
        /// <summary>
        /// Has no logic of its own; the page content comes from the XAML.
        /// </summary>
        public ExportView()
        {
            InitializeComponent();
        }
    }
}
