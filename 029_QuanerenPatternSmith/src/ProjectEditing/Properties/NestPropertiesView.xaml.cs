/*
 * Code-behind for a WPF user control that adds no behaviour; its constructor only loads the
 * matching XAML.
 */
namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for NestPropertiesView.xaml
    /// </summary>
    public partial class NestPropertiesView :System.Windows.Controls.UserControl
    {
        public NestPropertiesView()
        {
            InitializeComponent();
        }
    }
}
